/*
 * Writes the values of selected data links as delimited rows to a timestamped .csv file at a fixed
 * rate, through one shared instance. GetInstance builds that instance on first use from saved
 * settings: folder, delimiter, and the saved list of channel ids (all data links when no list file
 * exists). SetLoggingParams replaces the folder, rate and selection, and saves the selection ids
 * as XML. StartLogging opens the file, writes the header and starts a timer. On each tick the
 * timer calls AddLogEntry to append one row. StopLogging stops the timer and closes the file, so
 * it needs a prior successful StartLogging.
 */
using System;
using System.Collections.Generic;
using FENLAVIK.Controllers;
using System.IO;
using System.Diagnostics;
using System.Timers;
using FENLAVIK.Models;
using FENLAVIK.Properties;
using System.Linq;
using FENLAVIK.Protocol;
using FENLAVIK.Log;
using System.Globalization;

namespace FENLAVIK.Lib {
    public class DataLogger {
        /// <summary>
        /// Cap on rows per second: SetLoggingParams clamps to it, and GetInstance starts at half of
        /// it, 10.
        /// </summary>
        private static readonly int MAX_FREQUENCY = 20;
        private static readonly String LOG_FILENAME_ROOT = "ME221_LOG";        
        private static DataLogger instance;
        private StreamWriter CurrLogFileStream = null;
        /// <summary>
        /// Channels to log, keyed by data link id; adding an id that is already present throws,
        /// both when loading and when setting parameters.
        /// </summary>
        private Dictionary<ushort, DataLinkModel> SelectedChannels = new Dictionary<ushort, DataLinkModel>();
        /// <summary>
        /// Set by AddMarker and cleared by the next written row, so one marker flags exactly one
        /// row.
        /// </summary>
        private bool Marker;
        private String LoggedChannelsFilePath;
        private String _DestFolderPath;

        public String DestFolderPath {
            get { return _DestFolderPath; }
            // Creates the folder when it is missing, then stores and saves the path only if the
            // folder now exists; an invalid path makes CreateDirectory throw out of the setter.
            set {
                if (!Directory.Exists(value)) {
                    Directory.CreateDirectory(value);
                }
                if (Directory.Exists(value)) {
                    _DestFolderPath = value;
                    Settings.Default.LoggerFolder = _DestFolderPath;
                    Settings.Default.Save();
                }
            }
        }

        private char _Delimiter;
        /// <summary>
        /// Kept as the enum's character code, so casting back to char gives ',', ';' or tab; each
        /// change is saved to settings at once.
        /// </summary>
        public Delimiters Delimiter {
            get { return (Delimiters)_Delimiter; }
            set {
                _Delimiter = (char)value;
                Settings.Default.LoggerDelimiter = _Delimiter;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Rows per second; the timer interval is 1000 / Frequency in whole milliseconds, e.g. 10
        /// gives 100 ms and 3 gives 333 ms.
        /// </summary>
        public int Frequency { get; private set; }

        public bool LoggingOn { get; private set; }

        private String CurrLogFilename;
        private System.Timers.Timer logTimer;
        private Stopwatch sw = new Stopwatch();

        private static ILogger logger = LogRepository.Instance["Core"];

        public static DataLogger GetInstance() {
            if (instance == null) {
                instance = new DataLogger();
                logger.LogInfo("{0}:{1}:Logger folder: {2}", "DataLogger", "GetInstance", Settings.Default.LoggerFolder);
                // An empty saved folder falls back to a logs subfolder on the desktop; either path
                // goes through the DestFolderPath setter, which creates and saves it.
                if (Settings.Default.LoggerFolder != "") {
                    instance.DestFolderPath = Settings.Default.LoggerFolder;
                } else {
                    instance.DestFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\ME221_Logs";
                }
                instance.Delimiter = (Delimiters)Settings.Default.LoggerDelimiter;
                instance.Frequency = (MAX_FREQUENCY / 2);
                instance.LoggedChannelsFilePath = ApplicationModel.GetInst().ModulePreferencesDefaultPath + "Logger.xml";
                if (File.Exists(instance.LoggedChannelsFilePath)) {
                    // Ids from the saved file that match no current data link are still added,
                    // with a null model; StartLogging later drops them.
                    List<UInt16> SelectedIds = XmlHelper.CreateObject<List<UInt16>>(File.ReadAllText(instance.LoggedChannelsFilePath));
                    foreach (UInt16 id in SelectedIds) {
                        instance.SelectedChannels.Add(
                            id,
                            (GetLoggableDataLinks().FirstOrDefault(p => p.Id == id)
                        ));
                    }
                } else {
                    foreach (DataLinkModel model in GetLoggableDataLinks()) {
                        instance.SelectedChannels.Add(model.Id, model);
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// Returns a new list of every data link each time, so callers can change it without
        /// touching the model's collection.
        /// </summary>
        public static List<DataLinkModel> GetLoggableDataLinks() {
            return ApplicationModel.GetInst().ECUDataModel.AllDataLinks.Values.ToList<DataLinkModel>();
        }

        /// <summary>
        /// One entry per data link, marked checked when its id is in the current selection.
        /// </summary>
        public List<LogChannel> GetLoggingChannels() {
            List<LogChannel> channels = new List<LogChannel>();
            foreach (DataLinkModel dataLke in GetLoggableDataLinks()) {
                LogChannel chan = new LogChannel();
                chan.dataLink = dataLke;
                chan.dataLinkId = dataLke.Id;
                if (SelectedChannels.ContainsKey(dataLke.Id)) {
                    chan.isChecked = true;
                } else {
                    chan.isChecked = false;
                }
                channels.Add(chan);
            }
            return channels;
        }

        public void SetLoggingParams(List<DataLinkModel> selectedChannels, String path, int logFrequency) {
            DestFolderPath = path;
            // Values above 20 become 20; smaller values are kept as given.
            Frequency = logFrequency > MAX_FREQUENCY ? MAX_FREQUENCY : logFrequency;
            SelectedChannels.Clear();
            foreach (DataLinkModel channel in selectedChannels) {
                SelectedChannels.Add(channel.Id, channel);
            }
            try {
                // A failure to save the ids is only logged: the new folder, rate and selection
                // stay in effect for this run.
                XmlHelper.CreateXML<List<UInt16>>(SelectedChannels.Keys.ToList<UInt16>(), LoggedChannelsFilePath);
            } catch (Exception ex) {
                logger.LogError("{0}:{1}:Exception:{2}{3}", "DataLogger", "SetLoggingParams", Environment.NewLine, ex.ToString());
            }
        }

        /// <summary>
        /// Returns false, without starting the timer, when the folder or the file cannot be
        /// created; the file name ends in the local time to the second.
        /// </summary>
        public bool StartLogging() {
            try {
                Directory.CreateDirectory(DestFolderPath);
                CurrLogFilename = DestFolderPath + "\\" + LOG_FILENAME_ROOT + DateTime.Now.ToString("_yyyy_MM_dd_HH_mm_ss") + ".csv";
                CurrLogFileStream = new StreamWriter(CurrLogFilename);
            } catch (Exception ex) {
                logger.LogError("{0}:{1}:Exception:{2}{3}", "DataLogger", "StartLogging", Environment.NewLine, ex.ToString());
                LoggingOn = false;
                return LoggingOn;
            }
            // Header is "Time", "Marker", then one name per channel, each followed by the
            // delimiter, so every line ends with a trailing delimiter.
            String line = "Time" + ((char)Delimiter).ToString() + "Marker" + ((char)Delimiter).ToString();
            foreach (UInt16 id in SelectedChannels.Keys.ToList<UInt16>()) {
                // Swaps in the live model objects by id, so saved ids or stale models read current
                // values; an id missing from AllDataLinks is dropped.
                DataLinkModel link;
                if (ApplicationModel.GetInst().ECUDataModel.AllDataLinks.TryGetValue(id, out link))
                    SelectedChannels[id] = link; //we need to aquire the actual datalink object for each channel
                else
                    SelectedChannels.Remove(id);
            }
            // Header names come from the same Values order that each row uses, so columns line up
            // with their names.
            var x = SelectedChannels.Values.ToList<DataLinkModel>();
            foreach (DataLinkModel dataLinke in x)
            {
                line += dataLinke.Name + ((char)Delimiter).ToString();
            }
            CurrLogFileStream.WriteLine(line);
            CurrLogFileStream.Flush();

            logTimer = new System.Timers.Timer(1000 / Frequency); // Ms
            // System.Timers.Timer raises Elapsed on thread-pool threads, so AddLogEntry runs apart
            // from the caller's thread.
            logTimer.Elapsed += new ElapsedEventHandler(AddLogEntry);
            logTimer.Enabled = true;
            // The time column counts seconds from here, not the wall clock.
            sw.Start();
            LoggingOn = true;
            return LoggingOn;
        }

        public void AddMarker() {
            // Markers set while not logging are ignored, so a stale marker cannot flag the first
            // row of a later session.
            if (!LoggingOn)
                return;

            Marker = true;
        }

        public bool StopLogging() {
            sw.Stop();
            // Reset makes the next session's time column start again at zero; the method returns
            // true on completion.
            sw.Reset();
            logTimer.Stop();
            CurrLogFileStream.Close();
            LoggingOn = false;
            return !LoggingOn;
        }

        private void AddLogEntry(Object myObject, EventArgs evs) {
            // While the protocol is disconnected no row is written, but the stopwatch keeps
            // running, so the time column jumps across the gap.
            if (!ApplicationModel.GetInst().ProtocolService.IsConnected())
                return;

            var x = SelectedChannels.Values.ToList<DataLinkModel>();
            String line = Marker ? "1" : "0";
            Marker = false;
            // "F" with invariant culture gives two decimals and a '.' point whatever the locale,
            // e.g. 1234 ms becomes "1.23"; this keeps numbers from clashing with a comma
            // delimiter.
            line = (sw.ElapsedMilliseconds / (double)1000).ToString("F", CultureInfo.InvariantCulture) + ((char)Delimiter).ToString() + line + ((char)Delimiter).ToString();
            foreach (DataLinkModel dataLinke in x)
            {
                line += dataLinke.Value.ToString("F", CultureInfo.InvariantCulture) + ((char)Delimiter).ToString();
            }
            CurrLogFileStream.WriteLine(line);
            CurrLogFileStream.Flush();
        }

        public enum Delimiters : int {
            Comma = (int)',',
            Semicolon = (int)';',
            /// <summary>
            /// 9 is the character code of tab.
            /// </summary>
            Tab = 9
        }

        /// <summary>
        /// One selectable row for a channel list: the data link, its id and whether it is currently
        /// selected.
        /// </summary>
        public class LogChannel {
            public DataLinkModel dataLink;
            public ushort dataLinkId;
            public bool isChecked;
        }
    }
}
