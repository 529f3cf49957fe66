using FENLAVIK.UI.Model.Layout;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Views.Generic;
using FENLAVIK.UI.Views.Help.Resources;
using FENLAVIK.UI.Views.Help.Update;
using FENLAVIK.UI.Views.Main.PortScan;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Views.Wizards.Calibration;
using System;
using FENLAVIK.UI.Component.Widgets;

namespace FENLAVIK.UI.Views.Main
{
    /// <summary>
    /// Main application view.
    /// </summary>
    public interface IApplicationView : IKeyEventView
    {
        /// <summary>
        /// Closing comes before Closed and can cancel the close through its CancelEventArgs.
        /// </summary>
        event EventHandler Closed;

        event System.ComponentModel.CancelEventHandler Closing;
        
        #region View Control

        void SelectNextTab();

        /// <summary>
        /// Selects the previous tab. The name is used as it stands.
        /// </summary>
        void SelectPreviousTab();

        /// <summary>
        /// Selects a tab by its zero-based index.
        /// </summary>
        void SelectTab(int index);

        /// <summary>
        /// It will be automatically hidden when ECM has connection to calibration file or ECU, otherwise show up
        /// </summary>
        bool AutoHideLeftPanel { get; set; }

        IMessageBoxDialog DialogBuilder { get; }

        /// <summary>
        /// Closes the view.
        /// </summary>
        void CloseView();

        /// <summary>
        /// Loads the given widget layout.
        /// </summary>
        /// <param name="layout">The widget layout.</param>
        void LoadLayout(WidgetLayout layout);

        /// <summary>
        /// Returns the size of the widget display area. The view is in charge of defining the size
        /// for new widgets without a size.
        /// </summary>
        System.Drawing.Size WidgetDisplayAreaSize();

        /// <summary>
        /// Displays a progress bar.
        /// </summary>
        /// <param name="progress">Current progress</param>
        /// <param name="total">Progress to be reached</param>
        void ShowProgressBar(int progress, int total);

        /// <summary>
        /// Hides a progress bar.
        /// </summary>
        void HideProgressBar();

        /// <summary>
        /// Shows the calibration notes text in a separate window.
        /// </summary>
        void ShowNotesWindow(string calibrationNotes);

        #endregion View Control
        /// <summary>
        /// Asks for a save location starting from path, limited by filter, and returns the chosen
        /// path.
        /// </summary>
        string GetSavePath(string path, string filter);

        /// <summary>
        /// Opens the DEF downloader and returns its view so a presenter can be attached.
        /// </summary>
        IDEFDownloaderView ShowDEFDownloader();

        /// <summary>
        /// Creates the port scan form; the caller shows it by calling ShowDialog.
        /// </summary>
        IPortScanView CreatePortScanForm();

        /// <summary>
        /// Creates the load calibration form for a presenter to use.
        /// </summary>
        ILoadCalibrationView CreateLoadCalibrationForm();

        /// <summary>
        /// Shows the update dialog.
        /// </summary>
        void ShowUpdateForm();

        /// <summary>
        /// Shows the firmware update dialog.
        /// </summary>
        /// <param name="filename"></param>
        void ShowFirmwareUpdate(string filename);
    }
}
