/*
 * Records the current device's data links to CSV files on this computer. ToggleLogging checks the
 * application model first; StartWriting then snapshots the channels, sets the writer's headers and
 * delimiter, opens a file in the chosen folder and starts a periodic timer, and each tick writes
 * one row. syncRoot guards the channel list, the marker flag, the writer and the timer, which the
 * timer thread and UI calls share. Device status changes move LoggingStatus between started,
 * pending restart and stopped. The configuration is read once at construction and is written back
 * only by Save.
 */
using FENLAVIK.Comms;
using FENLAVIK.Models;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Views.Logging.Pc;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Config;
using FENLAVIK.Util.Generic;
using FENLAVIK.Util.Log;
using FENLAVIK.Util.Xml;
using FENLAVIK.Xml.Model.Logging.Pc;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace FENLAVIK.UI.Model.Logging.Pc
{
    /// <summary>
    /// Samples the configured data links at the configured frequency into CSV files of a
    /// RollingCSVWriter: a Time column in seconds, a Marker column, then one column per channel.
    /// An empty channel list logs every data link. Logging that stops because the unit went
    /// offline restarts when it is connected again.
    /// </summary>
    public class PcLoggingModel : BindableBase, IPcLoggingModel
    {
        private static ILogger Logger = LogRepository.Instance["Core"];

        public static readonly string MARKER_HEADER = "Marker";

        /// <summary>
        /// Used when the configuration names no folder.
        /// </summary>
        private static readonly string DEFAULT_FOLDER = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "FENLAVIK_Logs");

        /// <summary>
        /// Samples per second when the configuration gives none, or gives zero or less.
        /// </summary>
        private const int DEFAULT_FREQUENCY = 10;
        /// <summary>
        /// Higher configured frequencies are capped here, so rows are at least 40 ms apart.
        /// </summary>
        private const int MAX_FREQUENCY = 25;

        private readonly object syncRoot = new object();

        private IApplicationModel ApplicationModel { get; set; }

        private RollingCSVWriter Writer { get; set; }

        private Timer SampleTimer { get; set; }

        /// <summary>
        /// A snapshot taken at each start, so channels added or removed later do not change the
        /// columns of a running file.
        /// </summary>
        private List<DataLinkModel> Channels { get; set; } = new List<DataLinkModel>();

        /// <summary>
        /// A one-shot flag: MarkLogging sets it, the next row consumes it, and each start clears
        /// it.
        /// </summary>
        private bool marker;

        /// <summary>
        /// Starts as stopped with no file, so the first ToggleLogging takes the start branch.
        /// </summary>
        private PcLoggingStatus loggingStatus = new PcLoggingStatus(false, false, null);
        public PcLoggingStatus LoggingStatus
        {
            get { return loggingStatus; }
            private set { SetProperty(ref loggingStatus, value); }
        }

        private LoggingConfig loggingConfig;
        public LoggingConfig LoggingConfig
        {
            get { return loggingConfig; }
            private set { SetProperty(ref loggingConfig, value); }
        }

        public PcLoggingModel(IApplicationModel applicationModel)
        {
            ApplicationModel = applicationModel;
            // One file for each start: the writer never rolls over.
            Writer = new RollingCSVWriter(int.MaxValue);
            SampleTimer = new Timer(SampleTimer_Elapsed, null, Timeout.Infinite, Timeout.Infinite);
            LoggingConfig = LoadLoggingConfig();

            ApplicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
        }

        /// <summary>
        /// The preferences file if it can be read, otherwise the built-in default.
        /// </summary>
        private static LoggingConfig LoadLoggingConfig()
        {
            LoggingConfig config = null;
            if (File.Exists(Defaults.PC_LOGGING_PREFERENCES_FILE_PATH))
            {
                try
                {
                    config = XmlHelper.CreateObjectFromFile<LoggingConfig>(Defaults.PC_LOGGING_PREFERENCES_FILE_PATH);
                }
                catch (Exception e)
                {
                    Logger.LogError($"{nameof(PcLoggingModel)}:{nameof(LoadLoggingConfig)}:Exception:{e}");
                }
            }

            // Falls back when the file is missing, fails to parse, or parses without a
            // DefaultConfig.
            if (config == null || config.DefaultConfig == null)
            {
                using (Stream stream = DradaZa.ResourceHelper.GetEmbeddedResourceAsStream(DradaZa.ResourcePaths.PC_LOGGING_XML))
                {
                    config = XmlHelper.CreateObject<LoggingConfig>(stream);
                }
            }
            return config;
        }

        /// <summary>
        /// Every data link of the current data model; selected when the configuration lists it,
        /// or when it lists none.
        /// </summary>
        public List<IPcLoggingChannel> GetChannels()
        {
            var channels = new List<IPcLoggingChannel>();
            DeviceDataModel deviceDataModel = ApplicationModel.DeviceDataModel;
            if (deviceDataModel == null)
            {
                return channels;
            }

            // An empty set means every data link is selected, matching what StartWriting logs.
            HashSet<ushort> ids = GetConfiguredChannelIds();
            foreach (DataLinkModel dataLink in deviceDataModel.AllDataLinks.Values)
            {
                channels.Add(new PcLoggingChannel(dataLink)
                {
                    IsSelected = ids.Count == 0 || ids.Contains(dataLink.Id)
                });
            }
            return channels;
        }

        public void SetLoggingConfig(LoggingConfig loggingConfig)
        {
            LoggingConfig = loggingConfig;
        }

        public void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Defaults.PC_LOGGING_PREFERENCES_FILE_PATH));
                XmlHelper.CreateXML(LoggingConfig, Defaults.PC_LOGGING_PREFERENCES_FILE_PATH);
            }
            catch (Exception e)
            {
                Logger.LogError($"{nameof(PcLoggingModel)}:{nameof(Save)}:Exception:{e}");
            }
        }

        /// <summary>
        /// Stops a running or pending log, otherwise starts one.
        /// </summary>
        public IActionResponse ToggleLogging()
        {
            // Toggling while a restart is pending cancels that restart instead of starting a
            // second log.
            if (LoggingStatus.IsStarted || LoggingStatus.PendingRestart)
            {
                StopWriting();
                LoggingStatus = new PcLoggingStatus(false, false, null);
                return ActionResponse.SUCCESS;
            }

            // Start is refused here, with the application model's message, before StartWriting
            // reads DeviceDataModel.
            IActionResponse response = ApplicationModel.CanPerformOperation(AppOperation.StartLogging);
            if (!response.IsSuccessful)
            {
                return response;
            }
            return StartWriting();
        }

        /// <summary>
        /// The next sampled row gets 1 in its Marker column.
        /// </summary>
        public IActionResponse MarkLogging()
        {
            IActionResponse response = ApplicationModel.CanPerformOperation(AppOperation.AddLoggingMarker);
            if (response.IsSuccessful)
            {
                lock (syncRoot)
                {
                    marker = true;
                }
            }
            return response;
        }

        /// <summary>
        /// The channels come from the data model, so configuring needs the unit online. A new
        /// configuration applies from the next start.
        /// </summary>
        public IActionResponse CanConfigureLogging()
        {
            return ApplicationModel.CanPerformOperation(AppOperation.ConfigureLogging);
        }

        private HashSet<ushort> GetConfiguredChannelIds()
        {
            var channels = LoggingConfig?.DefaultConfig?.Channels;
            // Duplicate ids in the configuration collapse to one entry.
            return new HashSet<ushort>(channels != null ? channels.Select(channel => channel.Id) : Enumerable.Empty<ushort>());
        }

        private string GetFolder()
        {
            string folder = LoggingConfig?.DefaultConfig?.Folder;
            return string.IsNullOrWhiteSpace(folder) ? DEFAULT_FOLDER : folder;
        }

        private int GetPeriodMs()
        {
            // For example, 10 gives 100 ms and 3 gives 333 ms through integer division; 40 is
            // capped to 25 and gives 40 ms.
            int frequency = LoggingConfig?.DefaultConfig?.Frequency ?? DEFAULT_FREQUENCY;
            if (frequency <= 0)
            {
                frequency = DEFAULT_FREQUENCY;
            }
            return 1000 / Math.Min(frequency, MAX_FREQUENCY);
        }

        private IActionResponse StartWriting()
        {
            DeviceDataModel deviceDataModel = ApplicationModel.DeviceDataModel;
            HashSet<ushort> ids = GetConfiguredChannelIds();
            // The data link order of the model fixes the column order for this file.
            List<DataLinkModel> channels = deviceDataModel.AllDataLinks.Values
                .Where(dataLink => ids.Count == 0 || ids.Contains(dataLink.Id))
                .ToList();
            string folder = GetFolder();

            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception e)
            {
                Logger.LogError($"{nameof(PcLoggingModel)}:{nameof(StartWriting)}:Exception:{e}");
                // The status is left as it was, so a failed start reports failure without marking
                // logging as started.
                return new ActionResponse(false, Strings.Failure + "\n" + Strings.GenericErrorLogMessage);
            }

            lock (syncRoot)
            {
                Channels = channels;
                marker = false;
                // Marker comes first, then one header per channel in snapshot order.
                var headers = new List<string> { MARKER_HEADER };
                headers.AddRange(channels.Select(channel => channel.Name));
                Writer.Headers = headers.ToArray();
                Writer.Delimiter = LoggingConfig.DefaultConfig.Delimiter;
                Writer.Save(folder);
                // A due time of zero makes the first tick fire at once, then every period.
                SampleTimer.Change(0, GetPeriodMs());
            }

            Logger.LogInfo($"{nameof(PcLoggingModel)}: Logging {channels.Count} channels into [{folder}].");
            // The status is published after the lock is released, so a tick that runs before this
            // line returns without writing.
            LoggingStatus = new PcLoggingStatus(true, false, folder);
            return ActionResponse.SUCCESS;
        }

        private void StopWriting()
        {
            lock (syncRoot)
            {
                // The timer is stopped before the writer closes, under the same lock a tick takes,
                // so no row is added after the close.
                SampleTimer.Change(Timeout.Infinite, Timeout.Infinite);
                // Without a folder the writer closes its file and writes nothing more.
                Writer.Save(null);
            }
        }

        /// <summary>
        /// Rows are written like the ones the protocol service logs, so a log can be played back.
        /// </summary>
        private void SampleTimer_Elapsed(object state)
        {
            lock (syncRoot)
            {
                // Ticks that arrive after a stop or before the started status is published write
                // nothing.
                if (!LoggingStatus.IsStarted)
                {
                    return;
                }

                // Slot 0 holds the time, slot 1 the marker, and slots from 2 onward hold the
                // channels in the order of Channels.
                var row = new object[Channels.Count + 2];
                // Seconds since the start of the calendar in local time, with a decimal point
                // whatever the user's culture.
                row[0] = new TimeSpan(DateTime.Now.Ticks).TotalSeconds.ToString(CultureInfo.InvariantCulture);
                // The flag is read and cleared in one locked step, so a mark lands on exactly one
                // row.
                row[1] = marker ? "1" : "0";
                marker = false;
                for (int i = 0; i < Channels.Count; i++)
                {
                    // Each value is the link's latest value at the moment of the tick.
                    row[i + 2] = Channels[i].Value.ToString(CultureInfo.InvariantCulture);
                }

                try
                {
                    // A failed write is logged and the timer keeps running, so later rows are
                    // still attempted.
                    Writer.AddLine(row);
                }
                catch (Exception e)
                {
                    Logger.LogError($"{nameof(PcLoggingModel)}:{nameof(SampleTimer_Elapsed)}:Exception:{e}");
                }
            }
        }

        /// <summary>
        /// Logging pauses while the unit is away and resumes once it is connected again; a new
        /// data model ends it, because the channels belong to the old one.
        /// </summary>
        private void ApplicationModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.IsProperty(nameof(IApplicationModel.DeviceStatus)))
            {
                bool connected = ApplicationModel.DeviceStatus.DeviceCommsStatus == DeviceCommsStatus.CONNECTED;
                // The file path is kept while pending, so the status still shows where the paused
                // log went.
                if (!connected && LoggingStatus.IsStarted)
                {
                    StopWriting();
                    LoggingStatus = new PcLoggingStatus(false, true, LoggingStatus.FilePath);
                }
                else if (connected && LoggingStatus.PendingRestart)
                {
                    // A restart opens a new file through StartWriting; if the operation is refused
                    // or the folder can't be made, the pending state is dropped and logging stays
                    // off.
                    if (!ApplicationModel.CanPerformOperation(AppOperation.StartLogging).IsSuccessful ||
                        !StartWriting().IsSuccessful)
                    {
                        LoggingStatus = new PcLoggingStatus(false, false, null);
                    }
                }
            }
            else if (e.IsProperty(nameof(IApplicationModel.DeviceDataModel)) && LoggingStatus.IsStarted)
            {
                // A pending restart is not cleared here, so it can still resume on the next
                // connection.
                StopWriting();
                LoggingStatus = new PcLoggingStatus(false, false, null);
            }
        }
    }
}
