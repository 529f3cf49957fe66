/*
 * Drives the unit's on-board logging: the public Send methods post requests, and replies come back
 * through the protocol service's frame event into a private visitor that calls one handler per
 * response type. Handlers turn a reply's status into a keyed error entry and replace the bound
 * properties with new objects, so each change raises a notification. Information's support flag
 * gates the public Send methods; it is cleared on a new data model and on disconnect, so the next
 * configuration request asks about support again. Downloads run on their own task, wait for each
 * reply in turn and stop through a shared token source.
 */
using FENLAVIK.Comms;
using FENLAVIK.Comms.Channels;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.DataLog;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Models;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Datalogging;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FENLAVIK.UI.Model.Logging.OnBoard
{
    /// <summary>
    /// Logging into the unit's own memory through the DataLog messages. Replies to the simple
    /// requests arrive through the protocol service and update the properties; a download asks for
    /// each log's detail and then its entries region by region, and writes each log to its CSV file.
    /// The logging status is the value of the unit's logging status data link.
    /// </summary>
    public class DataLoggingModel : BindableBase, IDataLoggingModel
    {
        private static ILogger Logger = LogRepository.Instance["Core"];

        /// <summary>
        /// Data link holding the unit's logging status: 1 idle, 2 logging.
        /// </summary>
        public const ushort STATUS_LINK_ID = 0x3F7;
        /// <summary>
        /// Status is compared with these exactly; with no status link it is 0, which is neither, so
        /// IsIdle is then false.
        /// </summary>
        public const float STATUS_IDLE = 1f;
        public const float STATUS_LOGGING = 2f;

        /// <summary>
        /// Largest payload asked for in one region request, in bytes.
        /// </summary>
        private const int REGION_BYTES = 1000;

        /// <summary>
        /// Guards the check-and-set that starts a download, the token source CancelDownload
        /// reaches, the status link swap and the copy-and-replace of Errors.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Built once and passed to every received frame; its overrides forward the responses to
        /// the On handlers in the Replies region.
        /// </summary>
        private readonly MessageListener listener;

        private IApplicationModel ApplicationModel { get; set; }

        /// <summary>
        /// Read through ApplicationModel on each use, so requests go to whatever service the
        /// application model holds at that moment.
        /// </summary>
        private ProtocolService ProtocolService => ApplicationModel.ProtocolService;

        private DataLinkModel statusLink;
        /// <summary>
        /// Holds the last configuration sent until OnSetConfig takes it; only one is held, so a
        /// later send replaces an earlier one still waiting for its reply.
        /// </summary>
        private DataLoggingConfiguration pendingConfiguration;
        /// <summary>
        /// Created fresh for each download; CancelDownload cancels whichever one is current.
        /// </summary>
        private CancellationTokenSource downloadCancellation;

        #region Properties
        // The list-building constructor, so AvailableFrequencies is never null.
        private DataLoggingInformation information = new DataLoggingInformation(false, 0, 0);
        public DataLoggingInformation Information
        {
            get { return information; }
            private set { SetProperty(ref information, value); }
        }

        private DataLoggingConfiguration configuration = new DataLoggingConfiguration();
        public DataLoggingConfiguration Configuration
        {
            get { return configuration; }
            private set { SetProperty(ref configuration, value); }
        }

        private bool isDownloading;
        public bool IsDownloading
        {
            get { return isDownloading; }
            private set { SetProperty(ref isDownloading, value); }
        }

        public bool IsIdle => Status == STATUS_IDLE;

        private float status;
        public float Status
        {
            get { return status; }
            private set { SetProperty(ref status, value); }
        }

        private string statusText = string.Empty;
        public string StatusText
        {
            get { return statusText; }
            private set { SetProperty(ref statusText, value); }
        }

        /// <summary>
        /// Entries of the newest log on the unit, as given by the last logs summary.
        /// </summary>
        private float currentLogEntries;
        public float CurrentLogEntries
        {
            get { return currentLogEntries; }
            private set { SetProperty(ref currentLogEntries, value); }
        }

        /// <summary>
        /// One message per failed command, keyed by the command; a later success clears it. Each
        /// change replaces the dictionary.
        /// </summary>
        private Dictionary<string, string> errors = new Dictionary<string, string>();
        public Dictionary<string, string> Errors
        {
            get { return errors; }
            private set { SetProperty(ref errors, value); }
        }

        private List<LogModel> logs = new List<LogModel>();
        public List<LogModel> Logs
        {
            get { return logs; }
            private set { SetProperty(ref logs, value); }
        }

        private List<DataLinkModel> availableChannels = new List<DataLinkModel>();
        public List<DataLinkModel> AvailableChannels
        {
            get { return availableChannels; }
            private set { SetProperty(ref availableChannels, value); }
        }
        #endregion

        /// <summary>
        /// The arguments are the bytes received so far and the total bytes of the log being
        /// downloaded, starting again from 0 for each log.
        /// </summary>
        public event EventHandler<Tuple<long, long>> DownloadProgress;
        /// <summary>
        /// Raised when a detail or region request brings no reply of the expected type; that log's
        /// download then stops, and so do the logs after it.
        /// </summary>
        public event EventHandler DownloadTimeout;

        /// <summary>
        /// The listener exists before the frame event is subscribed, since the handler passes it to
        /// every frame; binding the current data model then attaches the status link and sets the
        /// first Status.
        /// </summary>
        public DataLoggingModel(IApplicationModel applicationModel)
        {
            ApplicationModel = applicationModel;
            listener = new MessageListener(this);

            ApplicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
            ProtocolService.MessageFrameReceived += ProtocolService_MessageFrameReceived;
            BindDataModel(ApplicationModel.DeviceDataModel);
        }

        #region Requests
        /// <summary>
        /// Until the unit has said it supports logging, this asks whether it does; the reply then
        /// fetches the configuration and the logs summary.
        /// </summary>
        public void SendGetConfigurationRequest()
        {
            if (Information.IsSupported)
            {
                Send(new GetConfigRequest());
            }
            else
            {
                Send(new IsSupportedRequest());
            }
        }

        public void SendGetLogsSummaryRequest()
        {
            // Like the other Send methods below, this does nothing, and logs nothing, while
            // support is unknown or refused.
            if (Information.IsSupported)
            {
                Send(new GetLogsSummaryRequest());
            }
        }

        public void SendFormatMemoryRequest()
        {
            if (Information.IsSupported)
            {
                Send(new FormatMemoryRequest());
            }
        }

        public void SendStartRequest()
        {
            if (Information.IsSupported)
            {
                Send(new StartRequest());
            }
        }

        public void SendStopRequest()
        {
            if (Information.IsSupported)
            {
                Send(new StopRequest());
            }
        }

        /// <summary>
        /// The configuration changes once the unit accepts it.
        /// </summary>
        public void SendConfiguration(ushort frequency, bool switchActiveState, List<ushort> channelIds)
        {
            if (Information.IsSupported)
            {
                // Stored before sending so the reply handler finds it; the id list is copied for
                // both the pending configuration and the request, so neither follows later changes
                // to the caller's list.
                pendingConfiguration = new DataLoggingConfiguration(frequency, switchActiveState, channelIds);
                Send(new SetConfigRequest(frequency, switchActiveState, new List<ushort>(channelIds)));
            }
        }

        public void SendEraseLog(ushort logId)
        {
            if (Information.IsSupported)
            {
                // The unit takes the log id as a single byte.
                Send(new EraseLogRequest((byte)logId));
            }
        }

        private void Send(MessageRequest request)
        {
            // A null frame means the request was not sent; this is only logged, with no entry in
            // Errors and no reply to wait for.
            if (ProtocolService.SendMessageFrame(request) == null)
            {
                Logger.LogError($"{nameof(DataLoggingModel)}: Could not send {request.GetType().Name}.");
            }
        }
        #endregion

        #region Download
        /// <summary>
        /// Downloads the logs one after another, each into the file paired with its id. Reporting
        /// and the channel timeout are off for the whole download.
        /// </summary>
        public void DownloadLogs(List<Tuple<ushort, string>> logs)
        {
            CancellationToken token;
            lock (syncRoot)
            {
                // Checked and set under the lock so two overlapping calls cannot both start; a
                // null or empty list returns without touching any state.
                if (IsDownloading || logs == null || logs.Count == 0)
                {
                    return;
                }
                downloadCancellation = new CancellationTokenSource();
                token = downloadCancellation.Token;
                IsDownloading = true;
            }

            // Copied so changes to the caller's list during the download do not affect it.
            var list = new List<Tuple<ushort, string>>(logs);
            // LongRunning asks for a dedicated thread because each request blocks until its reply;
            // passing CancellationToken.None means the task always runs, so its finally block
            // always restores the service state.
            Task.Factory.StartNew(() =>
            {
                // Both are turned back on in the finally block, in reverse order, whether the logs
                // finish, fail or are cancelled.
                ProtocolService.SetReportingState(false);
                ProtocolService.DisableDeviceChannelTimeout();
                try
                {
                    foreach (var log in list)
                    {
                        // The first log that fails ends the loop; logs before it are already saved
                        // to their files and later ones are not attempted.
                        if (!DownloadLog((byte)log.Item1, log.Item2, token))
                        {
                            break;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation surfaces from the token checks in Await; it is logged as
                    // information only and adds no entry to Errors.
                    Logger.LogInfo($"{nameof(DataLoggingModel)}:{nameof(DownloadLogs)}: Download cancelled.");
                }
                catch (Exception e)
                {
                    Logger.LogError($"{nameof(DataLoggingModel)}:{nameof(DownloadLogs)}:Exception:{e}");
                    // Any other exception ends all remaining logs and is shown under the Download
                    // key.
                    SetError("Download", "Download failed: " + e.Message);
                }
                finally
                {
                    ProtocolService.EnableDeviceChannelTimeout();
                    ProtocolService.SetReportingState(true);
                    // Cleared only after the service state is restored, so a new download cannot
                    // start before reporting is back on.
                    IsDownloading = false;
                }
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public void CancelDownload()
        {
            lock (syncRoot)
            {
                // Only signals the token, which Await checks before each request and passes to the
                // reply wait; with no download started yet this does nothing.
                downloadCancellation?.Cancel();
            }
        }

        /// <summary>
        /// False when the download must not go on: no reply, a refused request or a file that
        /// could not be written.
        /// </summary>
        private bool DownloadLog(byte logId, string path, CancellationToken token)
        {
            // The detail reply supplies the entry count and the channel ids that fix the entry
            // size, so it must come before any region request.
            var detail = Await<GetLogDetailResponse>(new GetLogDetailRequest(logId), token);
            if (detail == null)
            {
                this.InvokeSafe(DownloadTimeout, this, EventArgs.Empty);
                return false;
            }
            if (!detail.Status.IsSuccessful())
            {
                SetError("Download", $"Log {logId} could not be read: {detail.Status}.");
                return false;
            }

            LogInfo summary = detail.Summary;
            LogModel log = new LogModel(ApplicationModel.DeviceDataModel, summary.Timestamp, logId, summary.DurationSeconds, summary.NumOfChannels, summary.NumEntries);
            log.UpdateChannels(detail.ChanIds);

            // Regions are sized to fit REGION_BYTES, at least one entry each: if an entry were 24
            // bytes, 1000 / 24 gives 41 entries per region, and a log of 100 entries is asked for
            // as 41, 41 and 18, with a progress total of 2400 bytes.
            long entrySize = LogModel.Entry.GetEntrySize(log.NumChannels);
            uint entriesPerRegion = (uint)Math.Max(1, REGION_BYTES / entrySize);
            long total = log.NumEntries * entrySize;
            uint start = 0;
            this.InvokeSafe(DownloadProgress, this, new Tuple<long, long>(0, total));

            while (start < log.NumEntries)
            {
                // The last request asks only for what is left, so the count never runs past the
                // log's end.
                uint count = Math.Min(entriesPerRegion, log.NumEntries - start);
                var region = Await<GetLogRegionResponse>(new GetLogRegionRequest(logId, start, count), token);
                if (region == null)
                {
                    this.InvokeSafe(DownloadTimeout, this, EventArgs.Empty);
                    return false;
                }
                // An empty region is refused as well, since start would not advance and the loop
                // would repeat the same request without end.
                if (!region.Status.IsSuccessful() || region.NumEntries == 0)
                {
                    SetError("Download", $"Log {logId} could not be read from entry {start}: {region.Status}.");
                    return false;
                }

                log.AddEntries(region.Entries);
                // Advances by what the unit actually sent, which may be fewer than asked; the next
                // request then starts right after it.
                start += region.NumEntries;
                // Clamped so progress never passes the total if the unit sends more entries than
                // were left.
                this.InvokeSafe(DownloadProgress, this, new Tuple<long, long>(Math.Min(start, log.NumEntries) * entrySize, total));
            }

            if (!log.Save(path))
            {
                SetError("Download", $"Log {logId} could not be saved to [{path}].");
                return false;
            }
            Logger.LogInfo($"{nameof(DataLoggingModel)}:{nameof(DownloadLog)}: Log {logId} saved to [{path}].");
            // A Download error from an earlier log or run stays until a log is saved successfully.
            ClearError("Download");
            return true;
        }

        private T Await<T>(MessageRequest request, CancellationToken token) where T : MessageResponse
        {
            // Checked before sending, so once cancelled no further request goes out.
            token.ThrowIfCancellationRequested();
            MessageFrameWrapper frame = ProtocolService.SendMessageFrame(request);
            // A reply of another type is handled like no reply.
            return frame?.AwaitResponse(token) as T;
        }
        #endregion

        #region State
        /// <summary>
        /// A new device data model rebinds everything; a device status change is acted on only when
        /// the service reports no connection.
        /// </summary>
        private void ApplicationModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.IsProperty(nameof(IApplicationModel.DeviceDataModel)))
            {
                BindDataModel(ApplicationModel.DeviceDataModel);
            }
            else if (e.IsProperty(nameof(IApplicationModel.DeviceStatus)) && !ProtocolService.IsConnected())
            {
                // Support is asked again from the next unit that connects.
                CancelDownload();
                // Configuration, logs and errors are left as they were; only the support flag and
                // limits are reset.
                Information = new DataLoggingInformation(false, 0, 0);
            }
        }

        /// <summary>
        /// Called from the constructor and on every data model change; it detaches the old status
        /// link before attaching the new one so handlers do not pile up on a link, then resets
        /// every property to its unsupported, empty state.
        /// </summary>
        private void BindDataModel(DeviceDataModel deviceDataModel)
        {
            lock (syncRoot)
            {
                if (statusLink != null)
                {
                    statusLink.PropertyChanged -= StatusLink_PropertyChanged;
                }
                // A null data model, or one without the status link, leaves statusLink null, so
                // Status becomes 0.
                statusLink = deviceDataModel?.GetDataLink(STATUS_LINK_ID);
                if (statusLink != null)
                {
                    statusLink.PropertyChanged += StatusLink_PropertyChanged;
                }
            }

            Information = new DataLoggingInformation(false, 0, 0);
            Configuration = new DataLoggingConfiguration();
            Logs = new List<LogModel>();
            CurrentLogEntries = 0;
            // Every data link of the device is offered as a loggable channel; with no device the
            // list is empty.
            AvailableChannels = deviceDataModel != null ? deviceDataModel.AllDataLinks.Values.ToList() : new List<DataLinkModel>();
            UpdateStatus();
        }

        private void StatusLink_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.IsProperty(nameof(DataLinkModel.Value)))
            {
                UpdateStatus();
            }
        }

        /// <summary>
        /// A log that has just ended is fetched with a new logs summary.
        /// </summary>
        private void UpdateStatus()
        {
            // Read once into a local because BindDataModel can replace the field while this runs.
            DataLinkModel link = statusLink;
            float previous = Status;
            Status = link != null ? link.Value : 0f;
            StatusText = link != null ? link.GetValueString(0) : string.Empty;

            // Only a change from logging (2) to idle (1) asks for the summary, so going from 0 to
            // 1 when a link is bound sends nothing.
            if (previous == STATUS_LOGGING && Status == STATUS_IDLE)
            {
                SendGetLogsSummaryRequest();
            }
        }

        /// <summary>
        /// Logs first, then replaces the dictionary with a changed copy so SetProperty sees a new
        /// reference and notifies; a later failure under the same key overwrites the message, and
        /// anyone holding the old dictionary keeps it unchanged.
        /// </summary>
        private void SetError(string key, string message)
        {
            Logger.LogError($"{nameof(DataLoggingModel)}: {message}");
            lock (syncRoot)
            {
                var copy = new Dictionary<string, string>(Errors);
                copy[key] = message;
                Errors = copy;
            }
        }

        private void ClearError(string key)
        {
            lock (syncRoot)
            {
                // Nothing is replaced, and no notification raised, when the key has no error.
                if (Errors.ContainsKey(key))
                {
                    var copy = new Dictionary<string, string>(Errors);
                    copy.Remove(key);
                    Errors = copy;
                }
            }
        }

        /// <summary>
        /// Records a failure or clears the previous one for the command.
        /// </summary>
        private bool CheckStatus(MessageResponse response, string key, string failure)
        {
            // Every reply handler except OnIsSupported goes through here, so each command's key
            // holds at most its latest failure.
            if (response.Status.IsSuccessful())
            {
                ClearError(key);
                return true;
            }
            SetError(key, $"{failure}: {response.Status}.");
            return false;
        }
        #endregion

        #region Replies
        private void ProtocolService_MessageFrameReceived(object sender, MessageFrame frame)
        {
            // The listener's overrides decide which frames this model acts on; the handlers run on
            // whichever thread raised the event.
            frame.Accept(listener);
        }

        private void OnIsSupported(IsSupportedResponse response)
        {
            bool supported = response.Status.IsSuccessful();
            // A refused reply resets to the zero-limit information, which keeps
            // AvailableFrequencies an empty list rather than null.
            Information = supported
                ? new DataLoggingInformation(true, response.MaxFrequency, response.MaxNumChans)
                : new DataLoggingInformation(false, 0, 0);
            if (supported)
            {
                // Sent directly because the support flag was set just above; the two replies fill
                // Configuration and Logs.
                Send(new GetConfigRequest());
                Send(new GetLogsSummaryRequest());
            }
        }

        private void OnGetConfig(GetConfigResponse response)
        {
            if (CheckStatus(response, "GetConfig", "Reading the configuration failed"))
            {
                // Replaced rather than edited, so the bound view gets a change notification.
                Configuration = new DataLoggingConfiguration(response.Freq, response.SwitchActiveState, response.LoggedIds);
            }
        }

        /// <summary>
        /// A refused configuration puts the unit's current one back in the view.
        /// </summary>
        private void OnSetConfig(SetConfigResponse response)
        {
            // Taken and cleared before the status check, so each reply consumes at most one
            // pending configuration; a successful reply with nothing pending keeps the current
            // values.
            DataLoggingConfiguration sent = pendingConfiguration;
            pendingConfiguration = null;
            if (CheckStatus(response, "SetConfig", "Setting the configuration failed") && sent != null)
            {
                Configuration = sent;
            }
            else
            {
                // A copy with the same values is a new reference, so SetProperty still raises a
                // change although nothing differs.
                Configuration = new DataLoggingConfiguration(Configuration.Frequency, Configuration.SwitchActiveState, Configuration.ChannelIds);
            }
        }

        private void OnGetLogsSummary(GetLogsSummaryResponse response)
        {
            if (CheckStatus(response, "GetLogsSummary", "Reading the logs failed"))
            {
                DeviceDataModel deviceDataModel = ApplicationModel.DeviceDataModel;
                var list = response.LogsSummaries
                    .Select(info => new LogModel(deviceDataModel, info.Timestamp, info.Id, info.DurationSeconds, info.NumOfChannels, info.NumEntries))
                    .ToList();
                Logs = list;
                // The newest log has the latest timestamp, the highest id breaking ties; with no
                // logs LastOrDefault gives null and the count is 0.
                LogModel newest = list.OrderBy(log => log.Timestamp).ThenBy(log => log.Id).LastOrDefault();
                CurrentLogEntries = newest != null ? newest.NumEntries : 0;
            }
            else
            {
                Logs = new List<LogModel>();
                CurrentLogEntries = 0;
            }
        }

        /// <summary>
        /// The list is read again after an erase, so it shows what the unit now holds.
        /// </summary>
        private void OnEraseLog(EraseLogResponse response)
        {
            CheckStatus(response, "EraseLog", $"Erasing log {response.LogId} failed");
            // Sent even when the erase failed; the summary's own status then decides whether the
            // list is refilled or emptied.
            SendGetLogsSummaryRequest();
        }

        private void OnFormatMemory(FormatMemoryResponse response)
        {
            CheckStatus(response, "FormatMemory", "Formatting the memory failed");
        }

        private void OnStart(StartResponse response)
        {
            CheckStatus(response, "Start", "Starting the logging failed");
        }

        private void OnStop(StopResponse response)
        {
            CheckStatus(response, "Stop", "Stopping the logging failed");
        }

        /// <summary>
        /// Each override forwards to the model and returns null, a result the frame handler does
        /// not use.
        /// </summary>
        private class MessageListener : MessageVisitorAdapter
        {
            private readonly DataLoggingModel model;

            public MessageListener(DataLoggingModel model)
            {
                this.model = model;
            }

            public override object Visit(IsSupportedResponse frame)
            {
                model.OnIsSupported(frame);
                return null;
            }

            public override object Visit(GetConfigResponse frame)
            {
                model.OnGetConfig(frame);
                return null;
            }

            public override object Visit(SetConfigResponse frame)
            {
                model.OnSetConfig(frame);
                return null;
            }

            public override object Visit(GetLogsSummaryResponse frame)
            {
                model.OnGetLogsSummary(frame);
                return null;
            }

            public override object Visit(EraseLogResponse frame)
            {
                model.OnEraseLog(frame);
                return null;
            }

            public override object Visit(FormatMemoryResponse frame)
            {
                model.OnFormatMemory(frame);
                return null;
            }

            public override object Visit(StartResponse frame)
            {
                model.OnStart(frame);
                return null;
            }

            public override object Visit(StopResponse frame)
            {
                model.OnStop(frame);
                return null;
            }
        }
        #endregion
    }
}
