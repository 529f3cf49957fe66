/*
 * Tps calibration wizard controller contract whose methods all use the EventHandler signature, so
 * each can be attached directly to the wizard's load, close, navigation, cancel, help and finish
 * events.
 */
using System;

namespace FENLAVIK.UI.Wizards.Calibrations.Tps {
    public interface ITpsCalibrationWizardController {
        void OnWizardLoad(object sender, EventArgs e);
        void OnWizardClosed(object sender, EventArgs e);
        void OnWizardClosing(object sender, EventArgs e);
        void OnWizardNext(object sender, EventArgs e);
        void OnWizardBack(object sender, EventArgs e);
        void OnWizardCancel(object sender, EventArgs e);
        void OnWizardHelp(object sender, EventArgs e);
        void OnWizardFinish(object sender, EventArgs e);
    }
}
