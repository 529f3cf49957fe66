namespace FENLAVIK.Models
{
    /// <summary>
    /// A calibration read against its definition: the version it names and the loaded model.
    /// </summary>
    public class CalibrationLoadResult
    {
        public DeviceDataInformationModel VersionInformation { get; }

        public DeviceDataModel DeviceDataModel { get; }

        public CalibrationLoadResult(DeviceDataInformationModel versionInformation, DeviceDataModel deviceDataModel)
        {
            VersionInformation = versionInformation;
            DeviceDataModel = deviceDataModel;
        }
    }
}
