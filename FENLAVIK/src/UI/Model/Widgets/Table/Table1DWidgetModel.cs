using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;

namespace FENLAVIK.UI.Model.Widgets.Table
{
    /// <summary>
    /// Represents a 1D table widget.
    /// </summary>
    public class Table1DWidgetModel: 
        DataModelWidgetModel<TableModel, Table1DWidget>, 
        ITable1DWidgetModel
    {
        #region Constructors

        /// <summary>
        /// Constructs a new instance of <see cref="Table1DWidgetModel"/>.
        /// </summary>
        /// <param name="applicationModel">The application model.</param>
        public Table1DWidgetModel(IApplicationModel applicationModel): base(applicationModel) { }

        #endregion
    }
}
