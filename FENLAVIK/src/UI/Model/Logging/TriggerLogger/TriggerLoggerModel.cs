/*
 * Turns trigger-logger report frames from the device connection into a time-ordered series of
 * points, one level per channel, and lets the user start or stop logging and save or load that
 * series as CSV. The constructor hooks one handler to both received and sent frames, and each
 * frame calls back into the matching Visit overload here. IsSupportedResponse sets IsEnabled, a
 * successful SetStateResponse sets Frequency and IsStarted, and ReportResponse feeds
 * OnLoggingReported. OnLoggingReported accumulates events, inserts simulated ones, sorts and trims
 * them, then rebuilds the whole point list. ToggleLogging acts only after support is confirmed.
 * The report path and the file paths share the base class's SyncRoot lock, and every other frame
 * type goes unchanged to the adapter.
 */
using FENLAVIK.Comms;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.DataLog;
using FENLAVIK.Comms.Messages.DBW;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Comms.Messages.Enumerations;
using Status = FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Faults;
using FENLAVIK.Comms.Messages.FirmwareUpdate;
using FENLAVIK.Comms.Messages.Reporting;
using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.Comms.Messages.Tables;
using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Logging.TriggerLogger.Channel;
using FENLAVIK.UI.Model.Logging.TriggerLogger.Data;
using FENLAVIK.Util.Log;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using IsSupportedRequest = FENLAVIK.Comms.Messages.TriggerLogger.IsSupportedRequest;
using IsSupportedResponse = FENLAVIK.Comms.Messages.TriggerLogger.IsSupportedResponse;
using SetStateRequest = FENLAVIK.Comms.Messages.TriggerLogger.SetStateRequest;
using SetStateResponse = FENLAVIK.Comms.Messages.TriggerLogger.SetStateResponse;

namespace FENLAVIK.UI.Model.Logging.TriggerLogger
{
    /// <summary>
    /// Serves both as the store of TriggerLoggerPoint records and as the visitor that reacts to
    /// protocol frames. Only three frame types change its state; every Visit overload returns
    /// whatever the adapter returns.
    /// </summary>
    public class TriggerLoggerModel : DataModel<TriggerLoggerPoint>, ITriggerLoggerModel, IMessageVisitor
    {
        /// <summary>
        /// Divisor that turns raw tick counts into point timestamps. It is 1 after construction, 0
        /// after Clear, and otherwise the Freq of the last successful SetStateResponse.
        /// </summary>
        public uint Frequency { get; private set; }

        /// <summary>
        /// Running sum, in ticks, of every Gap received since the last Clear. It never decreases,
        /// so a later event's timestamp is never below an earlier one's.
        /// </summary>
        public ulong CurrentTimestamp { get; private set; }

        /// <summary>
        /// Holds the last real event seen for each channel. It is used to spot a repeated level and
        /// to choose the sync state of a simulated event.
        /// </summary>
        private Dictionary<TriggerLoggerChannelId, TriggerLoggerEvent> ChannelsStates { get; set; }

        /// <summary>
        /// Holds every retained event, real and simulated, kept sorted by timestamp and capped at
        /// MAX_NUM_EVS. The points are rebuilt from this list on each report.
        /// </summary>
        private List<TriggerLoggerEvent> Events { get; set; }

        /// <summary>
        /// False until an IsSupportedResponse with Success arrives; ToggleLogging does nothing
        /// while it is false.
        /// </summary>
        public bool IsEnabled { get; private set; }
        /// <summary>
        /// Raised on every IsSupportedResponse with the new IsEnabled value, even when the value
        /// has not changed.
        /// </summary>
        public event EventHandler<bool> LoggingEnabled;

        /// <summary>
        /// Changes only when a successful SetStateResponse arrives, not when a start or stop
        /// request is sent.
        /// </summary>
        public bool IsStarted { get; private set; }
        public event EventHandler<bool> LoggingStarted;

        /// <summary>
        /// Holds the five data channels. Its keys supply ChannelsIds and its values supply
        /// Channels, which drive point filling and the CSV columns.
        /// </summary>
        private Dictionary<TriggerLoggerChannelId, ITriggerLoggerChannelModel> TriggerLoggerDataChannels { get; set; }

        /// <summary>
        /// Kept outside the data dictionary, so the Events id never appears in ChannelsIds, in the
        /// CSV columns, or in the indexer's results.
        /// </summary>
        public ITriggerLoggerChannelModel TriggerLoggerEventsChannel { get; private set; }

        /// <summary>
        /// Receives every frame after this model has done its own handling; its return value
        /// becomes the result of each Visit.
        /// </summary>
        private IMessageVisitor messageVisitorAdapter = new MessageVisitorAdapter();

        private static ILogger Logger = LogRepository.Instance["Core"];

        /// <summary>
        /// Writes up to eight decimals and drops trailing zeros: 0.125 is written as "0.125" and
        /// 2.0 as "2".
        /// </summary>
        private static readonly string FORMAT = "0.########";
        private static readonly string TIMESTAMP_HEADER = "Timestamp";
        private static readonly string SIMULATED_HEADER = "Simulated";
        private static readonly string SYNC_STATE_HEADER = "SyncState";
        /// <summary>
        /// Values of the Simulated CSV column. Load treats only the value 1 as simulated and
        /// everything else as real.
        /// </summary>
        private static readonly int SIMULATED = 1;
        private static readonly int NOT_SIMULATED = 0;

        /// <summary>
        /// Cap on retained events. The oldest events are dropped first, because trimming happens
        /// after sorting.
        /// </summary>
        private static readonly int MAX_NUM_EVS = 50000;

        private IApplicationModel ApplicationModel { get; set; }

        #region Life Cycle

        /// <summary>
        /// Frequency starts at 1, so timestamps equal raw ticks until a SetStateResponse arrives.
        /// The frame handlers are attached last, after every collection exists, so a frame that
        /// arrives at once finds a complete model.
        /// </summary>
        public TriggerLoggerModel(IApplicationModel applicationModel)
        {
            ApplicationModel = applicationModel;
            Frequency = 1;

            TriggerLoggerDataChannels = new Dictionary<TriggerLoggerChannelId, ITriggerLoggerChannelModel>();
            TriggerLoggerDataChannels[TriggerLoggerChannelId.Crank] = new TriggerLoggerChannelModel(this, TriggerLoggerChannelId.Crank, TriggerLoggerChannelId.Crank.ToString(), Color.Teal, true);
            TriggerLoggerDataChannels[TriggerLoggerChannelId.CamA] = new TriggerLoggerChannelModel(this, TriggerLoggerChannelId.CamA, TriggerLoggerChannelId.CamA.ToString(), Color.Gold, true);
            TriggerLoggerDataChannels[TriggerLoggerChannelId.CamB] = new TriggerLoggerChannelModel(this, TriggerLoggerChannelId.CamB, TriggerLoggerChannelId.CamB.ToString(), Color.Aquamarine, false);
            TriggerLoggerDataChannels[TriggerLoggerChannelId.CamC] = new TriggerLoggerChannelModel(this, TriggerLoggerChannelId.CamC, TriggerLoggerChannelId.CamC.ToString(), Color.DarkGreen, false);
            TriggerLoggerDataChannels[TriggerLoggerChannelId.CamD] = new TriggerLoggerChannelModel(this, TriggerLoggerChannelId.CamD, TriggerLoggerChannelId.CamD.ToString(), Color.Violet, false);

            ChannelsStates = new Dictionary<TriggerLoggerChannelId, TriggerLoggerEvent>();
            Events = new List<TriggerLoggerEvent>();

            TriggerLoggerEventsChannel = new TriggerLoggerChannelModel(this, TriggerLoggerChannelId.Events, "Sync Events", Color.Orange, true);

            // Outgoing frames pass through the same handler. Requests sent by this model are
            // therefore visited too, and they go straight to the adapter.
            ApplicationModel.ProtocolService.MessageFrameReceived += OnProtocolServiceMessageFrame;
            ApplicationModel.ProtocolService.MessageFrameSent += OnProtocolServiceMessageFrame;
        }

        /// <summary>
        /// Each entry's Gap advances CurrentTimestamp to give the event's tick. When a channel
        /// reports the same level as its previous event, a transition must have gone unseen, so an
        /// opposite-level simulated event is inserted a third of the way between the two. Example:
        /// the last Crank event is level 1 at tick 100, and the next entry has Gap 30 and level 1.
        /// The new event lands at tick 130 and the span is 30 / 3 = 10, so a simulated level-0
        /// event is added at tick 110. A null or empty list changes nothing and does not call Set.
        /// </summary>
        private void OnLoggingReported(List<ReportResponse.Entity> list)
        {
            if (list != null && list.Count > 0)
            {
                var toAdd = new List<TriggerLoggerPoint>();
                lock (SyncRoot)
                {
                    // CreateEvents from list
                    var tmpEvs = new List<TriggerLoggerEvent>();

                    for (int i = 0; i < list.Count; i++)
                    {
                        CurrentTimestamp += list[i].Gap;
                        var ev = new TriggerLoggerEvent(list[i].Channel, CurrentTimestamp, list[i].State ? 1d : 0d, list[i].SyncState, false);

                        // Testa se o canal mudou de estado
                        if (ChannelsStates.TryGetValue(ev.Channel, out var lastState))
                        {
                            // Se o canal ficou com o mesmo estado lógico do evento anterior, este passa a ser um evento simulado para representação do valor do sinal ao longo do tempo
                            if (ev.State == lastState.State)
                            {
                                // Cria-se um ponto com o estado simulado 1/3 do intervalo entre duas mudanças reais de estado
                                // Para uma amostragem menos grosseira e um digit logger mais verosímil, o uso de outro ratio é uma opção (1/2, 1/15, etc...)
                                ulong tsSpan = (ev.Timestamp - lastState.Timestamp) / 3;
                                // tsSpan is unsigned, so this test only catches zero, which
                                // happens for gaps under three ticks (a gap of 2 gives 2 / 3 = 0).
                                // The simulated event is then placed one tick after the previous
                                // event.
                                tsSpan = tsSpan <= 0 ? 1 : tsSpan;
                                var auxTimestamp = lastState.Timestamp + tsSpan;

                                // Iterar os estados dos outros canais e utilizar o último ocorrido antes do timestamp calculado
                                var auxState = lastState;
                                // ChannelsStates holds only each channel's latest event, so only
                                // those are candidates. The one that lies strictly after this
                                // channel's previous event and before auxTimestamp, and is the
                                // latest such, supplies the sync state. The strict comparison
                                // excludes lastState itself.
                                foreach (var otherState in ChannelsStates.Values)
                                {
                                    if (otherState.Timestamp > auxState.Timestamp && otherState.Timestamp < auxTimestamp)
                                    {
                                        auxState = otherState;
                                    }
                                }

                                // Criar Evento
                                var auxEv = new TriggerLoggerEvent(ev.Channel, auxTimestamp, ev.State == 0d ? 1d : 0d, auxState.SyncState, true);
                                // The simulated event is added before the real one, so tmpEvs
                                // stays in time order within this report.
                                tmpEvs.Add(auxEv);
                            }
                        }

                        // Salvar estado dos canais e evento original
                        ChannelsStates[ev.Channel] = ev;
                        // The map is updated after the comparison, so the next entry on this
                        // channel is compared with this real event and never with a simulated one.
                        tmpEvs.Add(ev);
                    }

                    // Insert event sorted by timestamp
                    Events.AddRange(tmpEvs);
                    // The whole list is re-sorted on every report. List.Sort is not stable, so
                    // events with the same tick may change relative order; the point-building loop
                    // below merges them into one point anyway.
                    Events.Sort((ev1, ev2) =>
                    {
                        if (ev1.Timestamp == ev2.Timestamp)
                        {
                            return 0;
                        }
                        else
                        {
                            return ev1.Timestamp > ev2.Timestamp ? 1 : -1;
                        }
                    });

                    // Keep on MAX_NUM_EVS events
                    var removeSize = Events.Count - MAX_NUM_EVS;
                    // Example: 50,120 retained events give removeSize 120, so the 120 earliest are
                    // removed.
                    if (removeSize > 0)
                    {
                        Events.RemoveRange(0, removeSize);
                    }

                    // Construir pontos
                    var channelsLast = new Dictionary<TriggerLoggerChannelId, double>();
                    TriggerLoggerPoint auxPoint = null;

                    foreach (var ev in Events)
                    {
                        // Example: tick 2000 with Frequency 1000 gives 2.0. Events that map to the
                        // same timestamp share one point, whose SyncState and IsSimulated come
                        // from the first of them.
                        var timestamp = ((double)ev.Timestamp / (double)Frequency);
                        if (auxPoint == null || timestamp != auxPoint.Timestamp)
                        {
                            auxPoint = new TriggerLoggerPoint(timestamp, ev.SyncState, ev.IsSimulated);
                            toAdd.Add(auxPoint);
                        }

                        // Salva estados últimos
                        auxPoint[ev.Channel] = ev.State;
                        // The event's own channel records its new level; every other channel that
                        // has already been seen is copied into this point. When several events
                        // share a point, the later events overwrite only their own channel.
                        foreach (var id in ChannelsIds)
                        {
                            if (id == ev.Channel)
                            {
                                channelsLast[id] = auxPoint[ev.Channel];
                            }
                            else
                            {
                                if (channelsLast.TryGetValue(id, out var state))
                                {
                                    auxPoint[id] = state;
                                }
                            }
                        }
                    }
                }

                // Called outside the lock, with the complete rebuilt list.
                Set(toAdd);
            }
        }

        /// <summary>
        /// Accept dispatches to the Visit overload that matches the frame's concrete type.
        /// </summary>
        private void OnProtocolServiceMessageFrame(object sender, MessageFrame e)
        {
            e.Accept(this);
        }

        #endregion

        #region Channels

        /// <summary>
        /// Returns a new list on each call, so callers cannot change the dictionary through it.
        /// </summary>
        public List<TriggerLoggerChannelId> ChannelsIds
        {
            get
            {
                return TriggerLoggerDataChannels.Keys.ToList();
            }
        }

        /// <summary>
        /// Only channels whose Enabled flag is set. This list is sent with the start request, so
        /// channels enabled after logging has started are not requested until the next start.
        /// </summary>
        public List<TriggerLoggerChannelId> EnabledChannelsIds
        {
            get
            {
                var en = new List<TriggerLoggerChannelId>();
                foreach (var channel in TriggerLoggerDataChannels.Values.ToList())
                {
                    if (channel.Enabled)
                    {
                        en.Add(channel.Id);
                    }
                }
                return en;
            }
        }

        public List<ITriggerLoggerChannelModel> Channels
        {
            get
            {
                return TriggerLoggerDataChannels.Values.ToList();
            }
        }

        /// <summary>
        /// Returns null for an id that is not a data channel, such as Events.
        /// </summary>
        public ITriggerLoggerChannelModel this[TriggerLoggerChannelId id]
        {
            get
            {
                ITriggerLoggerChannelModel channel = null;
                TriggerLoggerDataChannels.TryGetValue(id, out channel);
                return channel;
            }
        }

        #endregion

        #region Records

        /// <summary>
        /// Resets Frequency to 0 rather than 1; the next successful SetStateResponse sets it again.
        /// The event state is cleared before the base records.
        /// </summary>
        public override void Clear()
        {
            Frequency = 0;
            CurrentTimestamp = 0;
            ChannelsStates.Clear();
            Events.Clear();

            base.Clear();
        }

        #endregion

        #region Service Actions

        /// <summary>
        /// Chooses start or stop from IsStarted, which reflects the last confirmed device state and
        /// not the last request sent.
        /// </summary>
        public void ToggleLogging()
        {
            if (IsEnabled)
            {
                if (IsStarted)
                {
                    Stop();
                }
                else
                {
                    Start();
                }
            }
        }

        /// <summary>
        /// Clears first so that reports from the new session do not join events from the old one.
        /// Normal reporting and the device channel timeout are switched off before the logging
        /// request is sent.
        /// </summary>
        private void Start()
        {
            Clear();

            // Disable ECU Non-Decimated Reporting
            EcuDisableReporting();

            // Start ECU Logging
            EcuEnableLoggingRequest();
        }

        /// <summary>
        /// Reverses Start in the opposite order: logging is stopped first, then normal reporting
        /// and the channel timeout are restored.
        /// </summary>
        private void Stop()
        {
            // Stop ECU Logging
            EcuDisableLoggingRequest();

            // Enable ECU Non-Decimated Reporting
            EcuEnableReporting();
        }

        private void EcuEnableReporting()
        {
            ApplicationModel.ProtocolService.SetReportingState(true);
            ApplicationModel.ProtocolService.EnableDeviceChannelTimeout();
        }

        private void EcuDisableReporting()
        {
            ApplicationModel.ProtocolService.SetReportingState(false);
            ApplicationModel.ProtocolService.DisableDeviceChannelTimeout();
        }

        private void EcuEnableLoggingRequest()
        {
            ApplicationModel.ProtocolService.SendMessageFrame(new SetStateRequest(true, EnabledChannelsIds));
        }

        private void EcuDisableLoggingRequest()
        {
            // The disable request carries a zero byte in place of a channel list.
            ApplicationModel.ProtocolService.SendMessageFrame(new SetStateRequest(false, (byte)0));
        }

        /// <summary>
        /// The device's answer arrives as IsSupportedResponse, which sets IsEnabled and raises
        /// LoggingEnabled.
        /// </summary>
        public void EcuIsSupportedRequest()
        {
            ApplicationModel.ProtocolService.SendMessageFrame(new IsSupportedRequest());
        }

        #endregion

        #region File Actions

        /// <summary>
        /// Writes only the rows whose timestamps fall in [timestampMin, timestampMax], both ends
        /// included, with timestamps rebased so the first written row is 0. Example: with rows at
        /// 1.2, 1.6 and 2.0 and a window of 1.5 to 3, it writes 0 and 0.4. The file is created or
        /// truncated even when nothing is written, and the header is still written when no row
        /// falls in the window.
        /// </summary>
        public void Save(String filePath, double timestampMin, double timestampMax)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            using (var sw = new StreamWriter(filePath))
            {
                // en-US uses '.' as its decimal separator, so commas in the output only ever
                // separate columns.
                var culture = CultureInfo.CreateSpecificCulture("en-US");
                lock (SyncRoot)
                {
                    // -1 means no row has been written yet; the first row that passes the window
                    // check sets the base.
                    double tsRef = -1;
                    if (Channels.Count > 0)
                    {
                        var itemsCount = Count();
                        if (itemsCount > 0)
                        {
                            // Write header
                            sw.Write(TIMESTAMP_HEADER);
                            // Every data channel gets a column, enabled or not, in the order
                            // Channels returns them; Load maps columns back by name, not by
                            // position.
                            foreach (var channel in Channels)
                            {
                                sw.Write("," + channel.Name);
                            }
                            sw.Write("," + SYNC_STATE_HEADER);
                            sw.Write("," + SIMULATED_HEADER);
                            sw.WriteLine("");

                            // Write data
                            for (int i = 0; i < itemsCount; i++)
                            {
                                if (Items[i].Timestamp >= timestampMin && Items[i].Timestamp <= timestampMax)
                                {
                                    if (tsRef < 0)
                                    {
                                        tsRef = Items[i].Timestamp;
                                    }

                                    sw.Write((Items[i].Timestamp - tsRef).ToString(FORMAT, culture));
                                    foreach (var channel in Channels)
                                    {
                                        sw.Write("," + Items[i][channel.Id].ToString(culture));
                                    }
                                    // SyncState is written as its integer enum value, which Load
                                    // casts back.
                                    sw.Write("," + ((int)Items[i].SyncState).ToString());
                                    sw.Write("," + (Items[i].IsSimulated ? SIMULATED : NOT_SIMULATED).ToString());
                                    sw.WriteLine("");
                                }
                            }
                        }
                    }
                }
                sw.Flush();
            }
        }

        /// <summary>
        /// Same layout as the windowed Save, but it writes every row with its absolute timestamp.
        /// </summary>
        public void Save(String filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            using (var sw = new StreamWriter(filePath))
            {
                var culture = CultureInfo.CreateSpecificCulture("en-US");
                lock (SyncRoot)
                {
                    if (Channels.Count > 0)
                    {
                        var itemsCount = Count();
                        if (itemsCount > 0)
                        {
                            // Write header
                            sw.Write(TIMESTAMP_HEADER);
                            foreach (var channel in Channels)
                            {
                                sw.Write("," + channel.Name);
                            }
                            sw.Write("," + SYNC_STATE_HEADER);
                            sw.Write("," + SIMULATED_HEADER);
                            sw.WriteLine("");

                            // Write data
                            for (int i = 0; i < itemsCount; i++)
                            {
                                sw.Write(Items[i].Timestamp.ToString(FORMAT, culture));
                                foreach (var channel in Channels)
                                {
                                    sw.Write("," + Items[i][channel.Id].ToString(culture));
                                }
                                sw.Write("," + ((int)Items[i].SyncState).ToString());
                                sw.Write("," + (Items[i].IsSimulated ? SIMULATED : NOT_SIMULATED).ToString());
                                sw.WriteLine("");
                            }
                        }
                    }
                }
                sw.Flush();
            }
        }

        /// <summary>
        /// Columns are matched by header name, so their order in the file does not matter; a header
        /// that parses as a TriggerLoggerChannelId becomes a channel column. Channels found in the
        /// file are set enabled, and the others keep their current flag. The existing data is
        /// cleared before rows are read.
        /// </summary>
        public void Load(String filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));

            using (var sw = new StreamReader(filePath))
            {
                var culture = CultureInfo.CreateSpecificCulture("en-US");

                // Read Header
                var lineHeader = sw.ReadLine();
                // An empty file gives a null first line, which becomes an empty header with no
                // columns. Clear still runs, so loading an empty file leaves the model empty.
                var parts = (lineHeader ?? String.Empty).Split(',');

                // Create csv to internal header
                var csv2header = new Dictionary<String, int>();
                var header2channelid = new Dictionary<TriggerLoggerChannelId, int>();
                for (int i = 0; i < parts.Length; i++)
                {
                    if (!String.IsNullOrEmpty(parts[i]))
                    {
                        // If a header name repeats, the later column's index replaces the earlier
                        // one.
                        csv2header[parts[i]] = i;
                        if (Enum.TryParse(parts[i], out TriggerLoggerChannelId id))
                        {
                            header2channelid[id] = i;
                        }
                    }
                }

                var addList = new List<TriggerLoggerPoint>();
                lock (SyncRoot)
                {
                    // Clear Data
                    Clear();

                    // Enabled channels
                    foreach (var kvp in header2channelid)
                    {
                        this[kvp.Key].Enabled = true;
                    }

                    // Read all lines
                    String line = null;
                    int headerIdx = -1;
                    do
                    {
                        line = sw.ReadLine();
                        if (line != null)
                        {
                            double timestamp = -1;
                            TriggerLoggerSyncState syncState = TriggerLoggerSyncState.NotSynced;
                            bool isSimulated = false;

                            // Empty fields are removed before indexing, so each row is expected to
                            // have a value in every column; otherwise the header indexes point at
                            // the wrong fields.
                            var lineParts = line.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            // The Timestamp column is required: without it the first data row
                            // throws IOException, and by then Clear has already emptied the model.
                            // A missing SyncState column gives NotSynced, and a missing Simulated
                            // column gives false.
                            if (csv2header.TryGetValue(TIMESTAMP_HEADER, out headerIdx))
                            {
                                timestamp = double.Parse(lineParts[headerIdx], culture);
                            }
                            else
                            {
                                throw new IOException("ME trigger logger format error. No timestamp.");
                            }
                            if (csv2header.TryGetValue(SYNC_STATE_HEADER, out headerIdx))
                            {
                                // The integer is cast straight to the enum, so a value that
                                // matches no member is kept as it is.
                                syncState = (TriggerLoggerSyncState)int.Parse(lineParts[headerIdx], culture);
                            }
                            if (csv2header.TryGetValue(SIMULATED_HEADER, out headerIdx))
                            {
                                isSimulated = (int.Parse(lineParts[headerIdx], culture) == SIMULATED);
                            }
                            var point = new TriggerLoggerPoint(timestamp, syncState, isSimulated);

                            foreach (var kvp in header2channelid)
                            {
                                point[kvp.Key] = double.Parse(lineParts[kvp.Value], culture);
                            }

                            addList.Add(point);
                        }
                    } while (line != null);

                    // Rows are added only after the whole file has been parsed. A parse error part
                    // way through leaves the model cleared, with none of the file's rows added.
                    AddRange(addList);
                }
            }
        }
        #endregion

        #region Protocol

        public object Visit(IsSupportedRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        /// <summary>
        /// Only Success enables logging; any other status sets IsEnabled to false.
        /// </summary>
        public object Visit(IsSupportedResponse isSupportedResponse)
        {
            IsEnabled = isSupportedResponse.Status == Status.MessageStatus.Success;
            this.InvokeSafe(LoggingEnabled, this, IsEnabled);
            return messageVisitorAdapter.Visit(isSupportedResponse);
        }

        public object Visit(SetStateRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        /// <summary>
        /// A non-success status leaves Frequency and IsStarted unchanged and raises no event.
        /// Enabled is true after a start request and false after a stop.
        /// </summary>
        public object Visit(SetStateResponse setStateResponse)
        {
            if (setStateResponse.Status == Status.MessageStatus.Success)
            {
                Frequency = setStateResponse.Freq;
                IsStarted = setStateResponse.Enabled;
                this.InvokeSafe(LoggingStarted, this, IsStarted);
            }
            return messageVisitorAdapter.Visit(setStateResponse);
        }

        /// <summary>
        /// Every ReportResponse is passed to OnLoggingReported, whatever the value of IsStarted.
        /// </summary>
        public object Visit(ReportResponse reportResponse)
        {
            OnLoggingReported(reportResponse.Entries);

            return messageVisitorAdapter.Visit(reportResponse);
        }

        /// <summary>
        /// From here on, each overload exists only to satisfy IMessageVisitor; it forwards to the
        /// adapter and changes no model state.
        /// </summary>
        public object Visit(GetLogsSummaryRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        /// <summary>
        /// Fully qualified to tell the DataLog request apart from the trigger-logger
        /// IsSupportedRequest aliased in the using directives.
        /// </summary>
        public object Visit(FENLAVIK.Comms.Messages.DataLog.IsSupportedRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        /// <summary>
        /// This is the reporting SetStateRequest, including the one sent by SetReportingState, and
        /// not the trigger-logger one.
        /// </summary>
        public object Visit(FENLAVIK.Comms.Messages.Reporting.SetStateRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetSpecialCfgRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetLogRegionRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(StoreDriverRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetConfigRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(EraseLogRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FormatMemoryRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetDriverRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(StopRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetTableDataRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(EnableTableRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(RegionDataGetRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(StartRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetTableRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(DisableTableRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(RegionInfoGetRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetTableRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetTableReportingRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetConfigRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetECUInfoRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetHashRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetRTCRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FactoryResetRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(RaceUnlockRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetLogDetailRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetDriverRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(StartFWUpdateRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(StoreTableRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(StartResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetLogsSummaryResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetTableReportingResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FormatMemoryResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetTableDataResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetECUInfoResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetTableResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(StartFWUpdateResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(EnterBLModeRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(StoreDriverResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(StopResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetConfigResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetLogRegionResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetLogDetailResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        /// <summary>
        /// Status reports are not turned into trigger events; only ReportResponse feeds the event
        /// list.
        /// </summary>
        public object Visit(StatusReportResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SendAckResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetConfigResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetDriverResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(EraseLogResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(EnableTableResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetDriverResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(RegionDataGetResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        /// <summary>
        /// The DataLog support answer does not affect IsEnabled; only the trigger-logger
        /// IsSupportedResponse does.
        /// </summary>
        public object Visit(FENLAVIK.Comms.Messages.DataLog.IsSupportedResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetCanReservedIdsRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetCanReservedIdsResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(DisableTableResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetTableResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(GetHashResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(RaceUnlockResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetRTCResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FactoryResetResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(PWLockGetStateRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(PWLockSetStateRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(PWLockGetStateResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(PWLockSetStateResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetDBWDutyRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetDBWDutyResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(RegionInfoGetResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(StoreTableResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        /// <summary>
        /// Not passed to OnLoggingReported, so it adds nothing to the trigger event stream.
        /// </summary>
        public object Visit(SendReportResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        /// <summary>
        /// The reporting SetStateResponse leaves IsStarted and Frequency unchanged; only the
        /// aliased trigger-logger SetStateResponse updates them.
        /// </summary>
        public object Visit(FENLAVIK.Comms.Messages.Reporting.SetStateResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(SetSpecialCfgResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FaultsGetInfoRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FaultsGetFrameLayoutRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FaultsGetSummaryRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FaultsGetOccurrenceRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FaultsClearRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FaultsEraseLogRequest frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FaultsGetInfoResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FaultsGetFrameLayoutResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FaultsGetSummaryResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FaultsGetOccurrenceResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FaultsClearResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        public object Visit(FaultsEraseLogResponse frame)
        {
            return messageVisitorAdapter.Visit(frame);
        }

        #endregion
    }
}
