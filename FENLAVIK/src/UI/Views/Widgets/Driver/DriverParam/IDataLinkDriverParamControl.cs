/*
 * Driver component that picks a data link through a searchable combo box and shows a name.
 */
using FENLAVIK.UI.Views.Generic.ComboBox;

namespace FENLAVIK.UI.Views.Widgets.Driver.DriverParam
{
    public interface IDataLinkDriverParamControl : IDriverComponent
    {
        ISearchableComboBoxView SearchableComboBox { get; }

        void SetName(string name);
    }
}
