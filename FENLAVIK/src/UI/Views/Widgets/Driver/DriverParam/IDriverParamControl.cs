/*
 * Driver parameter row contract for read-only state, section name, name and tooltip text.
 */
namespace FENLAVIK.UI.Views.Widgets.Driver.DriverParam
{
    public interface IDriverParamControl : IDriverComponent
    {
        void SetReadOnly( bool readOnly );

        void SetSectionName( string sectionName );

        void SetName( string name );

        void SetToolTip( string name );
    }
}
