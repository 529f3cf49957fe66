/*
 * Driver parameter control whose value is chosen through a searchable combo box.
 */
using FENLAVIK.UI.Views.Generic.ComboBox;

namespace FENLAVIK.UI.Views.Widgets.Driver.DriverParam
{
    public interface IComboBoxDriverParamControl : IDriverParamControl, IDriverComponent
    {
        ISearchableComboBoxView SearchableComboBox { get; }
    }
}
