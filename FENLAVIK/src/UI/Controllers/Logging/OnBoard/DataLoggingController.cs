/*
 * Three model events and nine view events, plus the view's Disposed event, are wired in the
 * constructor, which then copies the model's current state into the view and asks the device for
 * its configuration. After that, model PropertyChanged notifications push one changed property at
 * a time into the view. View commands become model send calls, with format, download, erase and
 * start gated on the model's state. Download progress and timeouts pass straight through to the
 * view. Disposal cancels any download and removes every handler the constructor added, and the
 * view's Disposed event triggers it.
 */
using FENLAVIK.UI.Model.Logging.OnBoard;
using FENLAVIK.UI.Views.Logging.OnBoard;
using DataLoggingConfiguration = FENLAVIK.UI.Views.Logging.OnBoard.DataLoggingConfiguration;
using DataLoggingInformation = FENLAVIK.UI.Views.Logging.OnBoard.DataLoggingInformation;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Log;
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Controllers.Logging.OnBoard
{
    /// <summary>
    /// Mirrors the on-device logging model into the view and forwards view commands as device
    /// requests, refusing destructive ones unless the model is idle.
    /// </summary>
    public class DataLoggingController : IDisposable
    {
        /// <summary>
        /// A single logger shared by all instances; only logging toggles and configuration changes
        /// are written to it.
        /// </summary>
        private static ILogger Logger = LogRepository.Instance["Core"];

        private bool disposedValue;

        /// <summary>
        /// Set once in the constructor and read by every handler.
        /// </summary>
        private IDataLoggingModel Model { get; set; }

        private IDataLoggingView View { get; set; }

        /// <summary>
        /// Handlers are attached before the initial state is copied, so a model change raised after
        /// subscription is still forwarded to the view.
        /// </summary>
        public DataLoggingController(IDataLoggingView view, IDataLoggingModel model)
        {
            View = view;
            Model = model;

            Model.PropertyChanged += Model_PropertyChanged;
            Model.DownloadProgress += Model_DownloadProgress;
            Model.DownloadTimeout += Model_DownloadTimeout;
            // Some view events map to handlers with different names: ToggleLogging goes to
            // View_TriggerLogging, EraseLogs to View_EraseLog and CancelDownload to
            // View_DownloadCancel.
            View.DataLoggingConfigurationChanged += View_DataLoggingConfigurationChanged;
            View.ToggleLogging += View_TriggerLogging;
            View.ConfigurationNeeded += View_ConfigurationNeeded;
            View.FormatMemory       += View_FormatMemory;
            View.LogsNeeded         += View_LogsNeeded;
            View.EraseLogs          += View_EraseLog;
            View.DownloadLog        += View_DownloadLog;
            View.CancelDownload     += View_DownloadCancel;
            View.Disposed += View_Disposed;

            // The initial copy sets the same view properties that Model_PropertyChanged updates
            // later, so the view starts consistent with the model.
            View.Status = Model.Status;
            View.StatusText = Model.StatusText;
            // Errors are copied into a new list so the view never holds the model's own
            // collection.
            View.Errors = new List<string>(Model.Errors.Values);
            // Logs, current entries and channels are passed as the model returns them, without the
            // new list built for Errors.
            View.Logs = Model.Logs;
            View.CurrentLogEntries = Model.CurrentLogEntries;
            View.AvailableChannels = Model.AvailableChannels;
            View.IsDownloading = Model.IsDownloading;
            // Information and configuration are handed over as fresh copies; the view edits its
            // copy and changes come back through DataLoggingConfigurationChanged.
            View.Information = new DataLoggingInformation(
                Model.Information.IsSupported,
                Model.Information.MaximumFrequency,
                Model.Information.MaximumChannels,
                Model.Information.AvailableFrequencies);
            View.Configuration = new DataLoggingConfiguration(
                Model.Configuration.Frequency,
                Model.Configuration.SwitchActiveState,
                Model.Configuration.ChannelIds);

            // The current configuration is requested at once; the reply arrives later through
            // PropertyChanged.
            Model.SendGetConfigurationRequest();
        }

        private void View_Disposed(object sender, EventArgs e)
        {
            // Disposing the view disposes the controller, which also cancels any running download.
            Dispose();
        }

        /// <summary>
        /// Cancelling is forwarded whatever the model's state is.
        /// </summary>
        private void View_DownloadCancel(object sender, EventArgs e)
        {
            Model.CancelDownload();
        }

        private void Model_DownloadTimeout(object sender, EventArgs e)
        {
            View.DownloadTimeout();
        }

        /// <summary>
        /// Both tuple items are passed to the view in the same order, first then second.
        /// </summary>
        private void Model_DownloadProgress(object sender, Tuple<long, long> e)
        {
            View.DownloadProgress(e.Item1, e.Item2);
        }

        /// <summary>
        /// Formatting is refused unless the model reports idle, and the user gets a message
        /// instead.
        /// </summary>
        private void View_FormatMemory(object sender, EventArgs e)
        {
            if (Model.IsIdle)
            {
                Model.SendFormatMemoryRequest();
                // The logs summary is requested straight after the format so the list reflects the
                // emptied memory.
                Model.SendGetLogsSummaryRequest();
            }
            else
            {
                View.ShowMessage("Cannot format while logging is in progress", "Error");
            }
        }

        /// <summary>
        /// The whole selection is handed to the model in one call rather than one request per log.
        /// </summary>
        private void View_DownloadLog(object sender, List<Tuple<ushort, string>> logs)
        {
            if (Model.IsIdle)
            {
                Model.DownloadLogs(logs);
            }
            else
            {
                View.ShowMessage("Cannot download log while logging is in progress", "Error");
            }
        }

        private void View_EraseLog(object sender, List<ushort> list)
        {
            if (Model.IsIdle)
            {
                // One erase request is sent per selected log ID; an empty list sends nothing.
                foreach (var id in list)
                {
                    Model.SendEraseLog(id);
                }
            }
            else
            {
                View.ShowMessage("Cannot erase while logging is in progress", "Error");
            }
        }

        /// <summary>
        /// Asking for the logs summary has no state check, so the list can be refreshed while
        /// logging runs.
        /// </summary>
        private void View_LogsNeeded(object sender, EventArgs e)
        {
            Model.SendGetLogsSummaryRequest();
        }

        private void View_ConfigurationNeeded(object sender, EventArgs e)
        {
            Model.SendGetConfigurationRequest();
        }

        /// <summary>
        /// A true argument asks to start logging and false asks to stop; every toggle is logged
        /// before any check.
        /// </summary>
        private void View_TriggerLogging(object sender, bool e)
        {
            Logger.LogInfo($"{nameof(DataLoggingController)}:{nameof(View_TriggerLogging)}: OnBoard data logging triggered [{e}].");

            // Only starting is blocked during a download; stopping is always sent.
            if (e)
            {
                // Starting is checked only against an active download, not against IsIdle as
                // format, erase and download are.
                if (!Model.IsDownloading)
                {
                    Model.SendStartRequest();
                }
                else
                {
                    View.ShowMessage("Cannot start logging while a download is in progress", "Error");
                }
            }
            else
            {
                Model.SendStopRequest();
            }
        }

        private void View_DataLoggingConfigurationChanged(object sender, DataLoggingConfiguration e)
        {
            // The configuration is logged through its string form.
            Logger.LogInfo($"{nameof(DataLoggingController)}:{nameof(View_DataLoggingConfigurationChanged)}: OnBoard data logging configuration changed [{e}].");
            // No idle check applies here. The view keeps its edited copy until the model raises
            // PropertyChanged for Configuration, which then replaces it with a fresh copy.
            Model.SendConfiguration(e.Frequency, e.SwitchActiveState, e.ChannelIds);
        }

        /// <summary>
        /// Each notification updates at most one view property through the else-if chain; property
        /// names not listed here are ignored.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.IsProperty(nameof(Model.Status)))
            {
                View.Status = Model.Status;
            }
            else if (e.IsProperty(nameof(Model.IsDownloading)))
            {
                View.IsDownloading = Model.IsDownloading;
            }
            else if (e.IsProperty(nameof(Model.Logs)))
            {
                View.Logs = Model.Logs;
            }
            else if (e.IsProperty(nameof(Model.StatusText)))
            {
                View.StatusText = Model.StatusText;
            }
            else if (e.IsProperty(nameof(Model.Errors)))
            {
                // A new list of the error values is built on every change, so the view never
                // shares the model's dictionary.
                View.Errors = new List<string>(Model.Errors.Values);
            }
            else if (e.IsProperty(nameof(Model.CurrentLogEntries)))
            {
                View.CurrentLogEntries = Model.CurrentLogEntries;
            }
            else if (e.IsProperty(nameof(Model.AvailableChannels)))
            {
                View.AvailableChannels = Model.AvailableChannels;
            }
            else if (e.IsProperty(nameof(Model.Information)))
            {
                // Information is rebuilt as a new object each time, matching the copy made in the
                // constructor.
                View.Information = new DataLoggingInformation(
                    Model.Information.IsSupported,
                    Model.Information.MaximumFrequency,
                    Model.Information.MaximumChannels,
                    Model.Information.AvailableFrequencies);
            }
            else if (e.IsProperty(nameof(Model.Configuration)))
            {
                // The view's possibly edited copy is replaced, so unsent edits are overwritten
                // when the model's configuration changes.
                View.Configuration = new DataLoggingConfiguration(
                    Model.Configuration.Frequency,
                    Model.Configuration.SwitchActiveState,
                    Model.Configuration.ChannelIds);
            }
        }

        /// <summary>
        /// Runs once; later calls do nothing because disposedValue is already set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Later calls skip everything here because disposedValue is already set.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // A running download is cancelled before the handlers go, so no progress or
                    // timeout reaches a disposed view.
                    Model.CancelDownload();

                    // This list mirrors the constructor's subscriptions one for one; a handler
                    // added there must be removed here, or the controller keeps receiving events
                    // after disposal.
                    Model.PropertyChanged                 -= Model_PropertyChanged;
                    Model.DownloadProgress                -= Model_DownloadProgress;
                    Model.DownloadTimeout                 -= Model_DownloadTimeout;
                    View.DataLoggingConfigurationChanged  -= View_DataLoggingConfigurationChanged;
                    View.ToggleLogging                    -= View_TriggerLogging;
                    View.ConfigurationNeeded              -= View_ConfigurationNeeded;
                    View.FormatMemory                     -= View_FormatMemory;
                    View.LogsNeeded                       -= View_LogsNeeded;
                    View.EraseLogs                        -= View_EraseLog;
                    View.DownloadLog                      -= View_DownloadLog;
                    View.CancelDownload                   -= View_DownloadCancel;
                    // Removing the Disposed handler stops the view's own disposal from calling
                    // Dispose again.
                    View.Disposed                         -= View_Disposed;
                }

                // The flag is set even when disposing is false, so nothing is unsubscribed on a
                // later call either.
                disposedValue = true;
            }
        }

        /// <summary>
        /// Always disposes with disposing set to true, so handlers are removed and any download is
        /// cancelled.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
