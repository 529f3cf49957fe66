using System.Collections.Generic;
using System.Windows.Forms;

using FENLAVIK.Controllers;
using FENLAVIK.Models;
using FENLAVIK.Lib;

namespace FENLAVIK.UI.Forms.Logging
{
    /// <summary>
    /// Singleton that runs logging actions on the UI thread and restarts logging after the ECU
    /// reconnects.
    /// </summary>
    public class LoggingController
    {
        private static readonly LoggingController instance = new LoggingController();
        private bool pendingRestart = false; // Note: used when the ECU gets disconnected due to a reset while the logging is on. When the ECU is connected again, restart the logging

        public LoggingController()
        {
            // Subscribed once through the static instance; the handlers stay attached for the life
            // of the process.
            ApplicationModel.GetInst().ProtocolService.ECUDisconnected += new System.EventHandler(ECUDisconnected);
            ApplicationModel.GetInst().ProtocolService.ECUConnected += new System.EventHandler(ECUConnected);
        }
        public static LoggingController GetInstance()
        {
            return instance;
        }

        // interface
        public void StartLogging()
        {
            // Logging may be triggered from non-UI threads (ECU events); Invoke marshals the call
            // and blocks until the message boxes and status bar update finish.
            if (ApplicationModel.GetInst().MainFormRef.InvokeRequired )
                ApplicationModel.GetInst().MainFormRef.Invoke(new MethodInvoker(() => _StartLogging()));
            else
                _StartLogging();
        }
        public void StopLogging()
        {
            if (ApplicationModel.GetInst().MainFormRef.InvokeRequired)
                ApplicationModel.GetInst().MainFormRef.Invoke(new MethodInvoker(() => _StopLogging()));
            else
                _StopLogging();
        }
        public void AddMarker()
        {
            if (ApplicationModel.GetInst().MainFormRef.InvokeRequired)
                ApplicationModel.GetInst().MainFormRef.Invoke(new MethodInvoker(() => _AddLoggingMarker()));
            else
                _AddLoggingMarker();
        }
        public void ConfigureLogging()
        {
            // if logging is already running, stop it before re-configuring it
            if (DataLogger.GetInstance().LoggingOn)
            {
                // Answering No leaves the running session untouched and opens no dialog.
                if (MessageBox.Show(Strings.LoggingRunningStopNow, Strings.Failure, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No)
                    return;
                else
                    StopLogging();
            }

            LoggingConfig form = new LoggingConfig(DataLogger.GetInstance());
            // Non-modal: settings are applied later through FinishedConfiguringLogging when OK is
            // pressed.
            form.Show();
        }
        public void FinishedConfiguringLogging(List<DataLogger.LogChannel> logChannels, string path, int logFrequency)
        {
            //it's here to separate the configuration and set from the form code
            List<DataLinkModel> channels = new List<DataLinkModel>();

            foreach (var item in logChannels)
            {
                // Unchecked channels are dropped; an empty selection is still passed on as an
                // empty list.
                if (item.isChecked)
                    channels.Add(item.dataLink);
            }

            DataLogger.GetInstance().SetLoggingParams(channels, path, logFrequency);
        }

        // internal
        private void ECUDisconnected(object sender, System.EventArgs e) // Note: used when the ECU gets disconnected due to a reset while the logging is on
        { 
            if(DataLogger.GetInstance().LoggingOn)
            {
                // Set before stopping so the next ECUConnected event knows to restart.
                pendingRestart = true; 
                StopLogging();
            }
        }
        private void ECUConnected(object sender, System.EventArgs e) // Note: used when the ECU gets disconnected due to a reset while the logging is on
        {
            if (pendingRestart)
            {
                // If the restart fails, the flag is still cleared, so there is no further retry.
                StartLogging();
                pendingRestart = false;
            }
        }

        // logging actions
        private void _StartLogging()
        {
            // if logging is already running, stop it before
            if (DataLogger.GetInstance().LoggingOn)
            {
                // Reached when logging is already on; the user can keep the current session or
                // stop it before a new start.
                if (MessageBox.Show(Strings.LoggingRunningStopNow, Strings.Failure, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No)
                    return;
                else
                    StopLogging();
            }

            // start it now
            if (!DataLogger.GetInstance().StartLogging())
            {
                // On failure the status bar keeps its previous colour.
                MessageBox.Show(Strings.Failure + "\n" + Strings.GenericErrorLogMessage, Strings.StartLoggingTitle + ErrorCodes.GetFormat(512));
                return;
            }

            //status bar
            ApplicationModel.GetInst().MainFormRef.loggingStatus.BackColor = Theme.LoggingStatusStripStarteddBackColor;
        }
        private void _StopLogging()
        {
            if (!DataLogger.GetInstance().StopLogging())
            {
                MessageBox.Show(Strings.Failure + "\n" + Strings.GenericErrorLogMessage, Strings.StopLoggingTitle + ErrorCodes.GetFormat(513));
                // The status bar stays in the started colour when stopping fails.
                return;
            }

            ApplicationModel.GetInst().MainFormRef.loggingStatus.BackColor = Theme.LoggingStatusStripStoppedBackColor;
        }        
        private void _AddLoggingMarker()
        {
            DataLogger.GetInstance().AddMarker();
        }

    }

}
