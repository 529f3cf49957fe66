/*
 * Runs a trigger logging session. Support, logging-state and reporting requests go out through
 * ApplicationModel.ProtocolService, and MessageHandler turns the matching replies into IsEnabled,
 * IsStarted and LoggingReported events, which the constructor hooks back into this class. Reported
 * edges become time-stamped points that carry a value for every channel, appended to one shared
 * TriggerLoggerModel that each channel model also uses as its data model. RegisterListeners must
 * run before the requests, and the view button does nothing until an IsSupportedResponse reports
 * support. Save and Load write and read the points as comma-separated text.
 */
using System.Collections.Generic;
using FENLAVIK.Comms;
using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.Controllers;
using FENLAVIK.Log;
using System;
using System.Linq;
using FENLAVIK.UI.Model.TriggerLogger;
using FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel;
using FENLAVIK.Comms.Messages;
using FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.DigitalSignal;
using FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.EventSignal;
using System.Drawing;
using System.IO;
using System.Globalization;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger
{
    public class TriggerLoggerPresenter : ITriggerLoggerPresenter
    {
        /// <summary>
        /// Shared by all channels, views and synchronization presenters; its SyncRoot guards the
        /// point data and LastChannelEntity.
        /// </summary>
        private TriggerLoggerModel TriggerLoggerModel;

        public ApplicationModel ApplicationModel { get; private set; }
        public HashSet<ITriggerLoggerView> Views { get; set; } = new HashSet<ITriggerLoggerView>();

        public bool IsEnabled { get; private set; }
        public bool IsStarted { get; private set; }
        public event EventHandler<bool> LoggingEnabled;
        public event EventHandler<bool> LoggingStarted;
        public event EventHandler<List<ReportResponse.Entity>> LoggingReported;

        public TriggerLoggerPresenter()
        {
            TriggerLoggerModel = new TriggerLoggerModel();
            // Frequency divides accumulated gaps into timestamps; 1 keeps that division valid
            // until a SetStateResponse supplies the real value.
            TriggerLoggerModel.Frequency = 1;

            // Default layout is two channels, ids 0 and 1, coloured from the first two Colors
            // entries.
            AddChannel(0, TriggerLoggerChannel.Crank.ToString(), Colors[0]);
            AddChannel(1, TriggerLoggerChannel.Cam.ToString(), Colors[1]);
        }

        /// <summary>
        /// Only this constructor subscribes the private handlers to the class's own events, so
        /// button state and report conversion react to replies only when it is used.
        /// </summary>
        public TriggerLoggerPresenter(ApplicationModel applicationModel) : this()
        {
            ApplicationModel = applicationModel ?? throw new ArgumentNullException("ApplicationModel is null!");

            LoggingEnabled += TriggerLoggerPresenter_LoggingEnabled;

            LoggingStarted += TriggerLoggerPresenter_LoggingStarted;

            LoggingReported += TriggerLoggerPresenter_LoggingReported;
        }

        /// <summary>
        /// The channel model gets TriggerLoggerModel itself as its data model, so every channel
        /// reads the same points and picks its own value by id.
        /// </summary>
        private void AddChannel(ushort id, string name, Color color)
        {
            TriggerLoggerModel[id] = new TriggerLoggerChannelModel(TriggerLoggerModel, id, name, color);
        }

        private void TriggerLoggerPresenter_LoggingReported(object sender, List<ReportResponse.Entity> list)
        {
            // A null batch is ignored and leaves CurrentTimestamp and LastChannelEntity unchanged.
            if(list == null)
            {
                return;
            }

            // Convert channel entries to interpolated entries of all channels
            List<TriggerLoggerPoint> points = new List<TriggerLoggerPoint>();

            lock (TriggerLoggerModel.SyncRoot)
            {
                // Starting level of each channel for carry-forward: its last reported state as 1
                // or 0, or 0 if it has never reported.
                Dictionary<ushort, double> dictionary = new Dictionary<ushort, double>();
                foreach (ushort channelId in TriggerLoggerModel.ChannelsIds)
                {
                    if (TriggerLoggerModel.LastChannelEntity.TryGetValue(channelId, out ReportResponse.Entity lastEntity))
                    {
                        dictionary[channelId] = lastEntity.State ? 1 : 0;
                    }
                    else
                    {
                        dictionary[channelId] = 0;
                    }
                }

                // Entry gaps are relative to the previous entry; accumulating them into
                // CurrentTimestamp rewrites Gap as an absolute tick count that continues across
                // batches. With CurrentTimestamp at 100 and gaps 5 and 3, the entries get 105 and
                // 108.
                for (int i = 0; i < list.Count; i++)
                {
                    ReportResponse.Entity eachEntity = list[i];
                    TriggerLoggerModel.CurrentTimestamp += eachEntity.Gap;
                    list[i] = new ReportResponse.Entity(eachEntity.Channel, eachEntity.State, TriggerLoggerModel.CurrentTimestamp, eachEntity.SyncState);
                }

                List<ReportResponse.Entity> averageList = new List<ReportResponse.Entity>();

                for (int i = 0; i < list.Count; i++)
                {
                    ReportResponse.Entity eachEntity = list[i];
                    foreach (ushort channelId in TriggerLoggerModel.ChannelsIds)
                    {
                        // Channel ids are compared after casting the entry's channel to a byte.
                        if ((byte)eachEntity.Channel == channelId)
                        {
                            // This will try to figure if there is some missed expected edge on timestamp, if only one edge was found.
                            if (TriggerLoggerModel.LastChannelEntity.TryGetValue(channelId, out ReportResponse.Entity lastEntity) && eachEntity.State == lastEntity.State)
                            {
                                // Two consecutive entries with the same state on one channel mean
                                // the opposite edge between them was not reported, so one is
                                // synthesised a fifth of the way from the previous entry; previous
                                // at 100 and current at 120 give an opposite-state entry at 104.
                                ReportResponse.Entity averageEntity = new ReportResponse.Entity();
                                averageEntity.Channel = eachEntity.Channel;
                                averageEntity.State = !eachEntity.State;
                                averageEntity.SyncState = eachEntity.SyncState;

                                ulong time = ((eachEntity.Gap - lastEntity.Gap) / 5);
                                // Integer division gives 0 when the entries are under five ticks
                                // apart; the synthetic edge then goes one tick after the previous
                                // entry.
                                time = time <= 0 ? 1 : time;

                                averageEntity.Gap = lastEntity.Gap + time;

                                averageList.Add(averageEntity);

                            }


                            // Updated for each matching entry, so within a batch the next
                            // comparison is against the entry just seen.
                            TriggerLoggerModel.LastChannelEntity[channelId] = eachEntity;
                        }
                    }
                }

                // Synthetic entries are appended after the real ones; the sort by absolute Gap
                // then puts them back in time order, and because OrderBy is stable, equal ticks
                // keep their list order.
                list.AddRange(averageList);

                list = list.OrderBy((entity) => entity.Gap).ToList();

                foreach (ReportResponse.Entity entry in list)
                {
                    // Ticks divided by Frequency give the timestamp; with Frequency 1000, a Gap of
                    // 2500 becomes 2.5.
                    TriggerLoggerPoint newPoint = new TriggerLoggerPoint((double)(entry.Gap / (double)TriggerLoggerModel.Frequency), entry.SyncState);
                    newPoint[entry.Channel] = entry.State ? 1 : 0;

                    // Every point stores a value for every channel: the reporting channel gets its
                    // new level and the others repeat their last level, so each series is a step
                    // function over shared timestamps. Crank going to 1 while Cam was 0 yields a
                    // point holding 1 and 0.
                    foreach (ushort channelId in TriggerLoggerModel.ChannelsIds)
                    {
                        if (channelId == (byte)entry.Channel)
                        {
                            // Changed channel
                            dictionary[channelId] = newPoint[entry.Channel];
                        }
                        else
                        {
                            // Interpolated channel
                            newPoint[channelId] = dictionary[channelId];
                        }
                    }

                    points.Add(newPoint);
                }
            }

            // The whole batch is appended in one call after the conversion lock is released.
            TriggerLoggerModel.AddRange(points);


            // Every channel's last entry gets the batch's final timestamp so gap checks in the
            // next batch measure from there. Channels that have never reported, and empty batches,
            // are skipped.
            lock (TriggerLoggerModel.SyncRoot)
            {
                foreach (ushort channelId in TriggerLoggerModel.ChannelsIds)
                {
                    if (list.Count == 0 || !TriggerLoggerModel.LastChannelEntity.TryGetValue(channelId, out ReportResponse.Entity lastEntity))
                    {
                        continue;
                    }
                    ReportResponse.Entity cloneEntity = new ReportResponse.Entity(lastEntity.Channel, lastEntity.State, list.Last().Gap, lastEntity.SyncState);
                    TriggerLoggerModel.LastChannelEntity[channelId] = cloneEntity;
                }
            }

        }

        /// <summary>
        /// The enabled state always follows IsEnabled; started shows a red Stop button, otherwise a
        /// green Start button.
        /// </summary>
        private void ChangeViewButtonAppearance(ITriggerLoggerView view, bool started)
        {
            view.ButtonEnabled = IsEnabled;

            if (started)
            {
                view.ButtonText = Strings.Stop;
                view.ButtonBackColor = Color.Red;
                view.ButtonBorderColor = Color.Red;
                view.ButtonMouseDownBackColor = Color.Tomato;
                view.ButtonMouseOverBackColor = Color.DarkRed;
            }
            else
            {
                view.ButtonText = Strings.Start;
                view.ButtonBackColor = Color.SeaGreen;
                view.ButtonBorderColor = Color.Green;
                view.ButtonMouseDownBackColor = Color.SeaGreen;
                view.ButtonMouseOverBackColor = Color.MediumSeaGreen;
            }
        }

        /// <summary>
        /// Applied to each registered view whenever a successful SetStateResponse sets IsStarted.
        /// </summary>
        private void TriggerLoggerPresenter_LoggingStarted(object sender, bool e)
        {
            foreach (ITriggerLoggerView view in Views)
            {
                ChangeViewButtonAppearance(view, e);
            }
        }

        /// <summary>
        /// Changes only ButtonEnabled; text and colours stay as they were.
        /// </summary>
        private void TriggerLoggerPresenter_LoggingEnabled(object sender, bool e)
        {
            foreach (ITriggerLoggerView view in Views)
            {
                view.ButtonEnabled = e;
            }
        }

        /// <summary>
        /// Must be called before the requests below so their replies reach MessageHandler.
        /// </summary>
        public void RegisterListeners()
        {
            ApplicationModel.ProtocolService.RegisterClassMessageHandler(MessageClass.TriggerLogger, new MessageEventHandler(MessageHandler));
        }

        public void UnregisterListeners()
        {
            ApplicationModel.ProtocolService.UnregisterClassMessageHandler(MessageClass.TriggerLogger, new MessageEventHandler(MessageHandler));
        }

        public void EcuIsSupportedRequest()
        {
            ApplicationModel.ProtocolService.SendMessage(new IsSupportedRequest());
        }

        /// <summary>
        /// Requests logging for all current channel ids; the reply arrives as a SetStateResponse.
        /// </summary>
        public void EcuEnableLoggingRequest()
        {
            ApplicationModel.ProtocolService.SendMessage(new SetStateRequest(true, TriggerLoggerModel.ChannelsIds));
        }

        public void EcuDisableLoggingRequest()
        {
            ApplicationModel.ProtocolService.SendMessage(new SetStateRequest(false, TriggerLoggerModel.ChannelsIds));
        }

        private void MessageHandler(object sender, MessageEventArgs args)
        {
            //Check errors
            MessageFrame messageFrame = args.MessageFrame as MessageFrame;

            // Only handle trigger logger requests, not error responses
            if (messageFrame.MessageClass != MessageClass.TriggerLogger || messageFrame.MessageType == MessageType.ErrorResponse)
            {
                return;
            }

            // Support status decides IsEnabled, which gates the button and its Start and Stop
            // actions.
            if (messageFrame is IsSupportedResponse isSupportedResponse)
            {
                IsEnabled = isSupportedResponse.status == IsSupportedResponse.Status.Supported;
                LoggingEnabled?.Invoke(this, IsEnabled);
            }
            else if (messageFrame is SetStateResponse setState)
            {
                // Bitmask and frequency are taken from every set-state reply, even when Status is
                // not OK; only an OK reply updates IsStarted.
                TriggerLoggerModel.ChannelBitmask = setState.ChannelBitmask;
                TriggerLoggerModel.Frequency = setState.Freq;

                if (setState.Status == SetStateResponse.RequestStatus.OK)
                {
                    IsStarted = setState.Enabled;
                    LoggingStarted?.Invoke(this, IsStarted);
                }
            }
            else if (messageFrame is ReportResponse reportResponse)
            {
                // The same Entries list is handed on, and the report handler rewrites it in place.
                LoggingReported?.Invoke(this, reportResponse.Entries);
            }
        }

        /// <summary>
        /// General reporting and the device channel timeout are switched together: off while
        /// logging runs, and back on after it stops.
        /// </summary>
        private void EcuEnableReporting()
        {
            ApplicationModel.ProtocolService.SendMessage(new FENLAVIK.Comms.Messages.Reporting.SetStateRequest(true));
            ApplicationModel.ProtocolService.EnableDeviceChannelTimeout();
        }

        private void EcuDisableReporting()
        {
            ApplicationModel.ProtocolService.SendMessage(new FENLAVIK.Comms.Messages.Reporting.SetStateRequest(false));
            ApplicationModel.ProtocolService.DisableDeviceChannelTimeout();
        }

        /// <summary>
        /// Resets the model first, then silences general reporting before asking for logging;
        /// IsStarted flips only when the OK reply arrives.
        /// </summary>
        public void Start()
        {
            TriggerLoggerModel.Reset();
            EcuDisableReporting();
            EcuEnableLoggingRequest();
        }

        /// <summary>
        /// Reverse order of Start: logging is switched off before general reporting returns, and
        /// the point data is not cleared here.
        /// </summary>
        public void Stop()
        {
            EcuDisableLoggingRequest();
            EcuEnableReporting();
        }

        /// <summary>
        /// Builds the view's channel list from the current model: an events channel first when any
        /// channel exists, then one square-signal channel per model channel, each signal view
        /// joined to a new synchronization presenter bound to the view's scroll bar.
        /// </summary>
        public void RegisterView(ITriggerLoggerView view)
        {
            Views.Add(view);

            // Initialize view state
            ChangeViewButtonAppearance(view, IsStarted);

            //Register button state change handler for each view
            view.ButtonClick += View_ButtonClick;
            view.ClearChannels();

            view.SynchronizationPresenter = new SquareSignalSynchronizationPresenter(view.ScrollBar, TriggerLoggerModel);

            if (TriggerLoggerModel.Channels.Count > 0)
            {
                ITriggerLoggerChannelModel eventsChannelModel = TriggerLoggerModel.TriggerLoggerEventsChannel;

                ITriggerLoggerChannelView eventsChannelView = view.CreateChannelEvents();
                eventsChannelView.Presenter = new TriggerLoggerChannelPresenter(eventsChannelView, eventsChannelModel);
                eventsChannelView.SignalView.Presenter = new EventSignalPresenter(eventsChannelView.SignalView, eventsChannelModel);

                view.SynchronizationPresenter.AddView(eventsChannelView.SignalView);

                // Each signal view leaves the synchronization presenter when its channel view is
                // disposed.
                eventsChannelView.Disposed += (object sender, EventArgs e) =>
                {
                    view.SynchronizationPresenter.RemoveView(eventsChannelView.SignalView);
                };
            }


            foreach (TriggerLoggerChannelModel channelModel in TriggerLoggerModel.Channels)
            {
                ITriggerLoggerChannelView channelView = view.CreateChannelData();
                channelView.Presenter = new TriggerLoggerChannelPresenter(channelView, channelModel);
                channelView.SignalView.Presenter = new SquareSignalPresenter(channelView.SignalView, channelModel);

                view.SynchronizationPresenter.AddView(channelView.SignalView);

                channelView.Disposed += (object sender, EventArgs e) =>
                {
                    view.SynchronizationPresenter.RemoveView(channelView.SignalView);
                };
            }
        }

        public void UnregisterView(ITriggerLoggerView view)
        {
            view.ButtonClick -= View_ButtonClick;
            Views.Remove(view);
        }

        /// <summary>
        /// Ignored until support is confirmed; otherwise it toggles by IsStarted, which only
        /// changes when the device replies.
        /// </summary>
        private void View_ButtonClick(object sender, EventArgs e)
        {
            if (IsEnabled)
            {
                if (IsStarted)
                {
                    //Stop signal
                    Stop();
                }
                else
                {
                    //Start signal
                    Start();
                }
            }
        }

        /// <summary>
        /// Up to eight fractional digits without trailing zeros, so 0.0025 is written as 0.0025 and
        /// 2.0 as 2.
        /// </summary>
        readonly static string FORMAT = "0.########";
        readonly static string TIMESTAMP = "Timestamp";
        readonly static string SYNC_STATE = "SyncState";
        static ILogger Logger = LogRepository.Instance["Core"];

        /// <summary>
        /// Writes a header of Timestamp, each channel name in channel order, and SyncState, then
        /// one row per point with the timestamp, each channel's value and the sync state as a
        /// number, all under the model lock with en-US formatting. With no channels or no points,
        /// the file is still created but left empty.
        /// </summary>
        public void Save(string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));

            using (StreamWriter writer = new StreamWriter(filePath))
            {
                CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture("en-US");

                lock (TriggerLoggerModel.SyncRoot)
                {
                    if (TriggerLoggerModel.Channels.Count > 0)
                    {
                        int itemsCount = TriggerLoggerModel.Count();
                        if (itemsCount > 0)
                        {
                            writer.Write(TIMESTAMP);
                            foreach (ITriggerLoggerChannelModel channel in TriggerLoggerModel.Channels)
                            {
                                writer.Write("," + channel.Name);
                            }
                            writer.Write("," + SYNC_STATE);
                            writer.WriteLine("");

                            for (int y = 0; y < itemsCount; y++)
                            {
                                writer.Write(TriggerLoggerModel.Items[y].Timestamp.ToString(FORMAT, cultureInfo));
                                foreach (ITriggerLoggerChannelModel channel in TriggerLoggerModel.Channels)
                                {
                                    writer.Write("," + TriggerLoggerModel.Items[y][channel.Id].ToString(cultureInfo));
                                }
                                writer.Write("," + (byte)TriggerLoggerModel.Items[y].SyncState);
                                writer.WriteLine("");
                            }
                        }
                    }
                }

                writer.Flush();
            }
        }

        /// <summary>
        /// Reads the format written by Save and replaces the model's channels and points with its
        /// contents.
        /// </summary>
        public void Load(string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));

            using (StreamReader reader = new StreamReader(filePath))
            {
                CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture("en-US");

                // Headers other than Timestamp and SyncState, compared trimmed and
                // case-insensitively, must be TriggerLoggerChannel names, or the load fails before
                // the model is touched.
                string[] headers = (reader.ReadLine() ?? string.Empty).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<TriggerLoggerChannel> channelAttributes = new List<TriggerLoggerChannel>();
                foreach (string header in headers)
                {
                    if (!header.Trim().ToLower().Equals(TIMESTAMP.ToLower()) && !header.Trim().ToLower().Equals(SYNC_STATE.ToLower()))
                    {
                        if (Enum.TryParse<TriggerLoggerChannel>(header, out TriggerLoggerChannel value))
                        {
                            channelAttributes.Add(value);
                        }
                        else
                        {
                            throw new IOException("ME trigger logger format error");
                        }
                    }
                }

                List<TriggerLoggerPoint> model = new List<TriggerLoggerPoint>();

                lock (TriggerLoggerModel.SyncRoot)
                {
                    // The model is cleared only after the header is accepted; channels are
                    // recreated in column order with the enum value as id.
                    TriggerLoggerModel.Clear();

                    for (int i = 0; i < channelAttributes.Count(); i++)
                    {
                        TriggerLoggerChannel channel = channelAttributes[i];

                        AddChannel((byte)channel, channel.ToString(), Colors[i]);
                    }

                    string temp = null;
                    do
                    {
                        temp = reader.ReadLine();
                        if (temp != null)
                        {
                            string[] data = temp.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            // Values are parsed with en-US culture to match Save, whatever the
                            // machine's locale.
                            double timestamp = double.Parse(data[0], cultureInfo);

                            TriggerLoggerPoint entry;

                            // A row with more fields than one timestamp plus the channel columns
                            // carries a trailing sync state; with two channels, 0.5,1,0,3 has four
                            // fields and takes 3, while 0.5,1,0 gets NotSynced.
                            if (data.Length - 1 > channelAttributes.Count)
                            {
                                // An unparseable sync field falls back to NotSynced instead of
                                // failing the load.
                                TriggerLoggerSyncState syncState = int.TryParse(data[data.Length - 1], out int s) ? (TriggerLoggerSyncState)((byte)s) : TriggerLoggerSyncState.NotSynced;
                                entry = new TriggerLoggerPoint(timestamp, syncState);
                                for (int i = 1; i < data.Length - 1; i++)
                                {
                                    entry[channelAttributes[i - 1]] = double.Parse(data[i], cultureInfo);
                                }
                            }
                            else
                            {
                                entry = new TriggerLoggerPoint(timestamp, TriggerLoggerSyncState.NotSynced);
                                for (int i = 1; i < data.Length; i++)
                                {
                                    entry[channelAttributes[i - 1]] = double.Parse(data[i], cultureInfo);
                                }
                            }

                            model.Add(entry);
                        }
                    } while (temp != null);

                    TriggerLoggerModel.AddRange(model);
                }
            }
        }

        /// <summary>
        /// Assigned by channel position, both in the constructor and in Load.
        /// </summary>
        private readonly static Color[] Colors = { Color.Teal, Color.Gold };
    }
}
