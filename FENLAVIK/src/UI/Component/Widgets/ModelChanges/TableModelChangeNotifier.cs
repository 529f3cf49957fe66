/*
 * Binds the notifier to TableModel and takes a Table id at construction, so the first lookup goes
 * to the device's table dictionary.
 */
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;

namespace FENLAVIK.UI.Component.Widgets.ModelChanges
{
    public class TableModelChangeNotifier :
        DataModelChangeNotifier<TableModel>
    {
        public TableModelChangeNotifier(IApplicationModel applicationModel, FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel.Table dataId) :
            base(applicationModel, dataId)
        {
        }
    }
}
