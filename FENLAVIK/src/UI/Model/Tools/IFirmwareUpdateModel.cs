/*
 * Firmware update model with settable current and target device information and a read-only
 * compatibility report. It also offers property change notification and disposal.
 */
using System;
using FENLAVIK.Models;
using FENLAVIK.UI.Model;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Tools {
    public interface IFirmwareUpdateModel : INotifyPropertyValueChanged, IDisposable {
        DeviceDataInformationModel CurrentModelInformation { get; set; }
        DeviceDataInformationModel TargetModelInformation { get; set; }
        FirmwareUpdateCompatibilityReport CompatibilityReport { get; }
    }
}
