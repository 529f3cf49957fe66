/*
 * Binds the notifier to DriverModel and takes a Driver id at construction, so the first lookup
 * goes to the device's driver dictionary.
 */
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;

namespace FENLAVIK.UI.Component.Widgets.ModelChanges
{
    public class DriverModelChangeNotifier :
        DataModelChangeNotifier<DriverModel>
    {
        public DriverModelChangeNotifier(IApplicationModel applicationModel, FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel.Driver dataId) :
            base(applicationModel, dataId)
        {
        }
    }
}
