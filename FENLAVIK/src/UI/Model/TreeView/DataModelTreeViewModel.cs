/*
 * Keeps DeviceDataModel in step with the application model. The constructor copies the current
 * value and then subscribes, so each later change of IApplicationModel.DeviceDataModel is copied
 * again through the same setter.
 */
using FENLAVIK.Models;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.TreeView
{
    /// <summary>
    /// Search text of the navigation tree and the device data model it shows, which follows the
    /// application's current data model.
    /// </summary>
    public class DataModelTreeViewModel : TreeViewModel, IDataModelTreeViewModel
    {
        private IApplicationModel ApplicationModel { get; set; }

        private DeviceDataModel deviceDataModel;
        public DeviceDataModel DeviceDataModel
        {
            get { return deviceDataModel; }
            set { SetProperty(ref deviceDataModel, value); }
        }

        public DataModelTreeViewModel(IApplicationModel applicationModel)
        {
            ApplicationModel = applicationModel;
            DeviceDataModel = applicationModel.DeviceDataModel;
            ApplicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
        }

        private void ApplicationModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Only this property is followed; other changes of the application model leave the
            // tree's data model as it is.
            if (e.IsProperty(nameof(IApplicationModel.DeviceDataModel)))
            {
                DeviceDataModel = ApplicationModel.DeviceDataModel;
            }
        }
    }
}
