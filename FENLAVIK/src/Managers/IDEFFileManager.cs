/*
 * Manages definition files. It reloads all of them or reloads them by origin (assembly, local or
 * custom), registers a device data model read from a source, and looks a model up by device
 * information. It also loads calibration data from a source and returns a result object.
 */
using FENLAVIK.IO;
using FENLAVIK.Models;

namespace FENLAVIK.Managers
{
    public interface IDEFFileManager
    {
        void Reload();

        void ReloadAssemblyDefs();

        void ReloadLocalDefs();

        void ReloadCustomDefs();

        void AddDeviceDataModel(ISource source);

        DeviceDataModel GetDeviceDataModel(DeviceDataInformationModel targetInfo);

        CalibrationLoadResult LoadCalibrationDataModel(ISource source);
    }
}
