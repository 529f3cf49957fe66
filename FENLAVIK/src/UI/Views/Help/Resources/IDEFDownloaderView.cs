using FENLAVIK.Xml.Model.Net.Resources;
using System;

namespace FENLAVIK.UI.Views.Help.Resources
{
    /// <summary>
    /// View for downloading the DEF file of a device. Only one of the waiting, download and error
    /// pages is shown at a time.
    /// </summary>
    public interface IDEFDownloaderView : IDownloadProgressView
    {
        // Called when the view is loaded e.g. by the presenter
        event EventHandler Load;

        // Called when the view is closed
        event EventHandler Disposed;

        /// <summary>
        /// Shows the device information that the download is based on.
        /// </summary>
        void SetECUInfo(DEFInfo info);


        #region View Modification Methods

        void CloseForm();

        void ShowWaitingPage();

        void ShowDownloadPage();

        void ShowSuccessMessage(string info);

        void ShowErrorPage(string error);

        #endregion
    }
}
