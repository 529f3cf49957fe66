/*
 * Firmware update view. The user picks a file path and starts the update. The presenter writes
 * current and target information, a compatibility report and the path, reports progress messages,
 * and asks whether to continue past warnings.
 */
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Model.Tools;
using System;

namespace FENLAVIK.UI.Views.Tools
{
    public interface IFirmwareUpdateView
    {
        event EventHandler<string> LoadFile;
        event EventHandler Start;
        event EventHandler Disposed;

        Models.DeviceDataInformationModel CurrentModelInformation { set; }
        Models.DeviceDataInformationModel TargetModelInformation { set; }
        FirmwareUpdateCompatibilityReport CompatibilityReport { set; }

        string FilePath { set; }

        MessageBoxDialog MessageBoxDialog { get; }

        void UpdateProgress(string message, int progress, int total);

        bool ContinueOnWarning();

        void CloseView();
    }
}
