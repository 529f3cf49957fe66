/*
 * Drives the update form. The constructor starts fetching the list of available updates, passing
 * the view's SetProgress as the progress callback; its continuation either hands the result to the
 * view or shows an error and closes the form. InstallUpdate runs the install task, then asks the
 * user to confirm closing. On Yes, it starts the file at filePath and emits the global Close
 * event.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.UI.Views.Help.Update;
using FENLAVIK.Update;
using FENLAVIK.Util.Events;
using FENLAVIK.Util.Log;
using FENLAVIK.Xml.Model.Net.Update;

namespace FENLAVIK.UI.Controllers.Help.Update
{
    public class UpdateController : IUpdateController
    {
        public IUpdateView UpdateView { get; private set; }

        public UpdateController(IUpdateView view) 
        {
            UpdateView = view;
            DownloadUpdatesXml();
        }

        /// <summary>
        /// The continuation runs whatever the task's outcome. Result is read only after the Faulted
        /// check, because reading it on a faulted task would throw.
        /// </summary>
        private void DownloadUpdatesXml()
        {
            UpdateTasks.StartNewGetUpdates(UpdateView.SetProgress)
                       .ContinueWith(previousTask =>
                       {
                           if (previousTask.Status == TaskStatus.Faulted)
                           {
                               Logger.LogError($"UpdateController:DownloadUpdatesXml:Error in downloading updates file XML. Exception:{Environment.NewLine}{previousTask.Exception.ToString()}");
                               ShowError(Strings.UpdateConnectionError);
                               UpdateView.CloseForm();
                               return;
                           }
                           UpdateView.SetUpdates(previousTask.Result);
                       });
        }

        public virtual void InstallUpdate(ReleaseApplication update, string filePath)
        {
            UpdateTasks.StartNewInstallUpdate(update, filePath, UpdateView.SetProgress)
                       .ContinueWith(previousTask =>
                       {
                           if (previousTask.Status == TaskStatus.Faulted)
                           {
                               ShowError(previousTask.Exception);
                               UpdateView.CloseForm();
                               return;
                           }

                           // The form is closed whether or not the user agrees to close the
                           // application.
                           if (UpdateView.ShowDialog(Strings.UpdateConfirmCloseTitle, Strings.UpdateConfirmCloseText) == DialogResult.Yes)
                           {
                               Process.Start(filePath);
                               EventEmitter.Global.Emit(FENLAVIK.Events.ApplicationGlobal.Close, this, false);
                           }
                           UpdateView.CloseForm();
                       });
        }

        private void ShowError(Exception exception)
        {
            UpdateView.ShowErrorDialog(Strings.Error, $"{Strings.UpdateExceptionOccured} Exception: {exception.ToString()}");
        }

        private void ShowError(string error)
        {
            UpdateView.ShowErrorDialog(Strings.Error, error);
        }

        /// <summary>
        /// Shared logger taken from the repository's "Core" entry.
        /// </summary>
        public static ILogger Logger = LogRepository.Instance["Core"];
    }
}
