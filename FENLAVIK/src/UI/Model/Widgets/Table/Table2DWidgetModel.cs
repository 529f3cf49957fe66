using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;

namespace FENLAVIK.UI.Model.Widgets.Table
{
    /// <summary>
    /// Represents a 2D table widget.
    /// </summary>
    public class Table2DWidgetModel: 
        DataModelWidgetModel<TableModel, Table2DWidget>, 
        ITable2DWidgetModel
    {
        #region Constructors

        /// <summary>
        /// Constructs a new instance of <see cref="Table2DWidgetModel"/>.
        /// </summary>
        /// <param name="applicationModel">The application model.</param>
        public Table2DWidgetModel(IApplicationModel applicationModel):base(applicationModel) { }

        #endregion
    }
}
