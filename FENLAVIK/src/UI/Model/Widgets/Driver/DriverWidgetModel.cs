/*
 * Loads driver data for a driver widget. LoadDataModel reads a calibration file through the
 * application's file manager and returns the driver whose Id matches the widget's current
 * DataModel, or null when the driver cannot be found or loading fails.
 */
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.Log;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;

namespace FENLAVIK.UI.Model.Widgets.Driver
{
    public class DriverWidgetModel : DataModelWidgetModel<DriverModel, DriverWidget>, IDriverWidgetModel
    {
        public DriverWidgetModel(IApplicationModel applicationModel) : base(applicationModel)
        {
        }

        public DriverModel LoadDataModel(string file)
        {
            DriverModel driverModel = null;
            try
            {
                // The `?.` turns a file without device data into a null result. DataModel.Id is
                // read only when device data exists, and any exception from loading or lookup is
                // caught below.
                driverModel = ApplicationModel.DEFFileManager.LoadCalibrationDataModel(new IO.FileSource(file)).DeviceDataModel?.GetDriverModel(DataModel.Id);
            }
            catch (Exception e)
            {
                // Only the stack trace is logged, and the method then returns the null it started
                // with.
                Logger.LogError("DriverWidgetModel:LoadDataModel: Problem importing. Exception:" + Environment.NewLine + e.StackTrace.ToString());
            }
            return driverModel;
        }

        protected static ILogger Logger = LogRepository.Instance["Core"];
    }
}
