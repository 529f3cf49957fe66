/*
 * Calibration-loading view contract with lifecycle and key events, requests to show notes or load
 * a calibration, a quick-selection option set, a tree view and a message box dialog.
 */
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Views.TreeView;
using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.Wizards.Calibration {
    public interface ILoadCalibrationView {
        event EventHandler Load;
        event EventHandler Disposed;
        event KeyEventHandler KeyDown;
        event KeyEventHandler KeyUp;
        event EventHandler ShowNotes;
        event EventHandler LoadCalibration;

        event EventHandler QuickSelectionOptionChanged;
        object QuickSelectionOption { get; set; }
        string QuickSelectionOptionTooltip { get; set; }
        /// <summary>
        /// Write-only, so the option list can be replaced but not read back through this interface.
        /// </summary>
        object[] QuickSelectionOptions { set; }

        ITreeViewView TreeView { get; }
        IMessageBoxDialog MessageBoxDialog { get; }

        void CloseView();
    }
}
