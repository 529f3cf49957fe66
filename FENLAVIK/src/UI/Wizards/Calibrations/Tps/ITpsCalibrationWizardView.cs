/*
 * Tps wizard view contract adding controller access, message display with an optional integer time
 * argument, and closing on top of the Tps display members.
 */
namespace FENLAVIK.UI.Wizards.Calibrations.Tps {
    public interface ITpsCalibrationWizardView : ITpsDisplay {
        ITpsCalibrationWizardController TpsCalibrationWizardController { get; }

        void ShowMessage(string message, string title);
        void ShowMessage(string message, string title, int time);
        void CloseView();
    }
}
