using FENLAVIK.Models.Data.Table;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;

namespace FENLAVIK.UI.Model.Widgets.Table
{
    /// <summary>
    /// A 1D table widget bound to one table model.
    /// </summary>
    public interface ITable1DWidgetModel : IDataModelWidgetModel<TableModel, Table1DWidget>
    {
    }
}
