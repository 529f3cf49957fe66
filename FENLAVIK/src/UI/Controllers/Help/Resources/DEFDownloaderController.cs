/*
 * Finds a DEF file described by the model in a freshly fetched remote defs listing and downloads
 * it into the local resources folder, with progress shown through the view. After a successful
 * download it saves the updated local defs list. Each outcome is shown on a view page and raised
 * as DownloadComplete or DownloadFailed, with the model's DEFInfo as the argument. Every call to
 * DownloadAsync cancels the token of any earlier run before creating a new one, and Stop cancels
 * the current one.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.UI.Model.Help.Resources;
using FENLAVIK.UI.Views.Help.Resources;
using FENLAVIK.Util.Config;
using FENLAVIK.Util.Log;
using FENLAVIK.Xml.Model.Net.Resources;
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace FENLAVIK.UI.Controllers.Help.Resources
{
    public class DEFDownloaderController
    {
        /// <summary>
        /// Shared logger taken from the repository's "Core" entry.
        /// </summary>
        private static ILogger Logger = LogRepository.Instance["Core"];

        private IDEFDownloaderView View { get; set; }
        private IDEFDownloaderModel Model { get; set; }
        private CancellationTokenSource CancellationTokenSource { get; set; }

        public event EventHandler<DEFInfo> DownloadComplete;
        public event EventHandler<DEFInfo> DownloadFailed;

        public DEFDownloaderController(IDEFDownloaderView view, IDEFDownloaderModel model)
        {
            View = view;
            Model = model;

            View.ShowWaitingPage();
        }

        /// <summary>
        /// Blocks the caller until the asynchronous download finishes, running it on the thread
        /// pool through Task.Run.
        /// </summary>
        public void Download()
        {
            Task.Run(async () => await DownloadAsync()).Wait();
        }

        public async Task DownloadAsync()
        {
            // Cancels any earlier run before its token source is replaced, so the earlier download
            // is told to stop.
            Stop();

            CancellationTokenSource = new CancellationTokenSource();

            View.SetECUInfo(Model.DEFInfo);

            try
            {
                Logger.LogInfo($"DEFDownloaderController:DownloadAsync: Start searching for missing DEF file {Model.DEFInfo.ToString()}");

                // 1. Download a fresh copy of defs.xml
                FolderInfo<DEFFileInfo> defs = await Model.ResourceModel.LoadRemoteDefsAsync();

                // A null listing is handled as a failure on the final else branch.
                if (defs != null)
                {
                    DEFFileInfo defFile = defs.GetFileByInfo(Model.DEFInfo);

                    // 2. Check if the DEF we need is now available to download on FTP
                    if (defFile != null)
                    {
                        Logger.LogInfo($"DEFDownloaderController:DownloadAsync: DEF file is available on FTP in defs.xml {defFile.ToString()}");

                        // 3. Change view to download page
                        View.ShowDownloadPage();

                        // 4. Download the DEF file and show progress bar
                        ResourceDownloadController<DEFFileInfo> downloadController = new ResourceDownloadController<DEFFileInfo>(
                            View,
                            Model.ResourceModel.RootUri.AbsoluteUri,
                            Defaults.RESOURCES_FOLDER_PATH,
                            Model.ResourceModel.LocalDefs,
                            CancellationTokenSource.Token);
                        // A false result means the download did not complete. The failure is then
                        // reported, and the local defs list is not saved.
                        bool downloaded = await downloadController.Download(defFile);
                        if (!downloaded)
                        {
                            Logger.LogError($"DEFDownloaderController:DownloadAsync: Download of DEF file from FTP did not complete {defFile.ToString()}");
                            View.ShowErrorPage("Error downloading file. Please contact support.");

                            this.InvokeSafe(DownloadFailed, this, Model.DEFInfo);
                            return;
                        }

                        // Saved only after the file has arrived, so the local list and the files
                        // stay in step.
                        Model.ResourceModel.SaveLocalDefs();

                        View.ShowSuccessMessage("Download Complete.");
                        Logger.LogInfo($"DEFDownloaderController:DownloadAsync: Successfully downloaded DEF file from FTP {defFile.ToString()}");
                        View.CloseForm();

                        this.InvokeSafe(DownloadComplete, this, Model.DEFInfo);
                    }
                    else
                    {
                        Logger.LogError($"DEFDownloaderController:DownloadAsync: DEF file is not available on FTP in defs.xml {Model.DEFInfo.ToString()}");
                        View.ShowErrorPage("File not found on server. Please contact support.");

                        this.InvokeSafe(DownloadFailed, this, Model.DEFInfo);
                    }
                }
                else
                {
                    Logger.LogError($"DEFDownloaderController:DownloadAsync: File defs.xml from FTP was deserialized as null.");
                    View.ShowErrorPage("Error downloading file. Please contact support.");

                    this.InvokeSafe(DownloadFailed, this, Model.DEFInfo);
                }
            }
            catch (TimeoutException e)
            {
                // Timeouts get the message asking the user to contact support; any other exception
                // falls through to the general catch, which shows a shorter message.
                Logger.LogError($"DEFDownloaderController:DownloadAsync:{e.ToString()}");
                View.ShowErrorPage("Error downloading file.  Please contact support.");

                this.InvokeSafe(DownloadFailed, this, Model.DEFInfo);
            }
            catch (Exception e)
            {
                Logger.LogError($"DEFDownloaderController:DownloadAsync:{e.ToString()}");
                View.ShowErrorPage("Error downloading file.");

                this.InvokeSafe(DownloadFailed, this, Model.DEFInfo);
            }
        }
        
        /// <summary>
        /// Does nothing before the first download, because the token source is still null.
        /// </summary>
        public void Stop()
        {
            CancellationTokenSource?.Cancel();
        }
    }
}
