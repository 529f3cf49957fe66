/*
 * Drives an ECU's datalogger over the protocol service: public methods send Datalog requests, and
 * MessageHandler turns each response into state changes and events. The first IsSupported reply
 * sets Supported and, while no configuration is known yet, triggers fetches of the config and the
 * log summaries. A new configuration is held in pendingCfg and becomes Config only once the ECU
 * accepts it. A log download runs as a chain: DownloadLog asks for the log's details, the detail
 * reply requests the first region, and each region reply requests the next until the log is
 * complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Comms;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Datalog;
using FENLAVIK.Controllers;
using FENLAVIK.Log;
using FENLAVIK.Models.Datalogging;

namespace FENLAVIK.Managers
{
    public class DataloggingController
    {
        private static ILogger Logger = LogRepository.Instance["Core"];

        /// <summary>
        /// Holds one datalogger configuration; Init stays false until Set is called, so it shows
        /// whether real values have been stored.
        /// </summary>
        public class ConfigParams
        {
            public bool Init { get; private set; }
            public ushort Frequency { get; private set; }
            public bool SwitchActiveState { get; private set; }
            public List<ushort> LoggedChannels { get; private set; }

            public ConfigParams()
            {
                LoggedChannels = new List<ushort>();
            }

            public void Set(ushort frequency, bool swActiveState, List<ushort> loggedChannels)
            {
                Init = true;
                Frequency = frequency;
                SwitchActiveState = swActiveState;
                // The caller's list is stored as is, so later changes to it by the caller show up
                // here too.
                LoggedChannels = loggedChannels;
            }
        }
        /// <summary>
        /// Holds the configuration sent by SetConfig until the SetConfig reply arrives; its values
        /// are copied into Config only when that reply reports status 0.
        /// </summary>
        private ConfigParams pendingCfg;

        public ConfigParams Config { get; private set; }
        public bool Supported { get; private set; }
        public bool Started { get; private set; }
        /// <summary>
        /// Filled only by a successful GetLogsSummary reply and stays null until then.
        /// </summary>
        public List<LogModel> Logs { get; private set; }

        #region Callbacks Interface

        #region IsSupportedNotification
        public delegate void IsSupportedNotification(bool supported);
        /// <summary>
        /// Private, so the only subscriber is the callback passed to the constructor.
        /// </summary>
        private event IsSupportedNotification IsSupportedChange;
        #endregion

        #region RefreshConfigEvent
        public delegate void RefreshConfig();
        public event RefreshConfig RefreshConfigEv;
        #endregion

        #region CommandStatusEvent
        public delegate void CommandStatus(bool success, string text);
        public event CommandStatus CommandStatusEv;
        #endregion

        #region LogSummariesRcvdEvent
        public delegate void LogSummariesReceived();
        public event LogSummariesReceived LogSummariesRcvdEv;
        #endregion

        #region EraseLogCb
        public delegate void EraseLogCb(bool successfullyInitiated);
        public event EraseLogCb EraseLogCbEv;
        #endregion

        #region LogRegionReceivedEvent
        public delegate void LogRegionReceivedDel(bool success, byte logIdx, uint currEntryIdx, string errorText);
        public event LogRegionReceivedDel LogRegionReceivedEv;
        #endregion

        #endregion

        #region Static IDs
        /// <summary>
        /// Data link IDs read by GetRealTimeVariables: logger status text and remaining logging
        /// time in seconds.
        /// </summary>
        public const ushort ECU_DL_STATUS_ID = 0x3F7;
        public const ushort ECU_DL_TIME_LEFT_SEC_ID = 0x3F8;
        #endregion

        private ApplicationModel ApplicationModel { get; set; }

        /// <summary>
        /// Registers MessageHandler for Datalog traffic and reports Supported as false straight
        /// away. The real value comes only after GetECUSupportedStatus is called and the ECU
        /// replies.
        /// </summary>
        public DataloggingController(ApplicationModel applicationModel, IsSupportedNotification supportedCB)
        {
            this.ApplicationModel = applicationModel;
            this.Supported = false;
            this.Started = false;
            this.IsSupportedChange += supportedCB;
            Config = new ConfigParams();
            this.pendingCfg = new ConfigParams();

            applicationModel.ProtocolService.RegisterClassMessageHandler(
                MessageClass.Datalog,
                MessageHandler);

            IsSupportedChange?.Invoke(Supported);
        }

        /// <summary>
        /// Gives both strings as empty when no ECU data model is loaded. Otherwise the time left is
        /// shown as hh:mm:ss, with hours not wrapped at 24.
        /// </summary>
        public void GetRealTimeVariables(out string status, out string timeLeft)
        {
             if (ApplicationModel.ECUDataModel != null)
            {
                int time = (int)ApplicationModel.ECUDataModel.GetDataLink(DataloggingController.ECU_DL_TIME_LEFT_SEC_ID).Value;
                // Example: 3725 seconds gives 3725/3600 = 1 hour, 3725/60 = 62 and 62 % 60 = 2
                // minutes, 3725 % 60 = 5 seconds, so "01:02:05".
                timeLeft = string.Format("{0:00}:{1:00}:{2:00}", time / 3600, (time / 60) % 60, time % 60);
                status = ApplicationModel.ECUDataModel.GetDataLink(DataloggingController.ECU_DL_STATUS_ID).GetValueString(0);
             }
             else
            {
                status = "";
                timeLeft = "";               
             }
        }

        /// <summary>
        /// Linear search that returns the first log with this index, or null if there is none. Logs
        /// must already be filled by a summary reply, or the loop has no list to walk.
        /// </summary>
        public LogModel GetLogModel(byte Idx)
        {
            foreach (LogModel model in this.Logs)
            {
                if (model.Idx == Idx)
                {
                    return model;
                }
            }
            return null;
        }

        /// <summary>
        /// The reply sets Supported and may start the initial config and summary fetches.
        /// </summary>
        public void GetECUSupportedStatus()
        {
            this.ApplicationModel.ProtocolService.SendMessage(new Comms.Messages.Datalog.IsSupportedRequest());
        }

        /// <summary>
        /// Ignored while unsupported. The values wait in pendingCfg, and Config changes only when
        /// the ECU accepts them.
        /// </summary>
        public void SetConfig(ushort frequency, bool switchActiveState, List<ushort> loggedChannels)
        {
            if (!Supported)
            {
                return;
            }

            pendingCfg.Set(frequency, switchActiveState, loggedChannels);
            Comms.Messages.Datalog.SetConfigRequest msg = new Comms.Messages.Datalog.SetConfigRequest(frequency, (ushort)loggedChannels.Count(), switchActiveState, loggedChannels);
            this.ApplicationModel.ProtocolService.SendMessage(msg);
        }

        public void GetConfig()
        {
            if (!Supported)
            {
                return;
            }

            Comms.Messages.Datalog.GetConfigRequest msg = new Comms.Messages.Datalog.GetConfigRequest();
            this.ApplicationModel.ProtocolService.SendMessage(msg);
        }

        public void Start()
        {
            if (!Supported)
            {
                return;
            }

            Comms.Messages.Datalog.StartRequest msg = new Comms.Messages.Datalog.StartRequest();
            this.ApplicationModel.ProtocolService.SendMessage(msg);
        }

        public void Stop()
        {
            if (!Supported)
            {
                return;
            }

            Comms.Messages.Datalog.StopRequest msg = new Comms.Messages.Datalog.StopRequest();
            this.ApplicationModel.ProtocolService.SendMessage(msg);
        }

        /// <summary>
        /// The reply replaces Logs with new LogModel objects, so any entries downloaded earlier are
        /// dropped with the old list.
        /// </summary>
        public void UpdateLogsSummary()
        {
            if (!Supported)
            {
                return;
            }

            Comms.Messages.Datalog.GetLogsSummaryRequest msg = new Comms.Messages.Datalog.GetLogsSummaryRequest();
            this.ApplicationModel.ProtocolService.SendMessage(msg);
        }

        /// <summary>
        /// Unlike the config and start/stop calls, this and the next two requests are sent even
        /// when Supported is false.
        /// </summary>
        public void DownloadLog(byte logIdx)
        {
            Comms.Messages.Datalog.GetLogDetailRequest msg = new Comms.Messages.Datalog.GetLogDetailRequest(logIdx);
            this.ApplicationModel.ProtocolService.SendMessage(msg);
        }

        public void EraseLog(byte logIdx)
        {
            Comms.Messages.Datalog.EraseLogRequest msg = new Comms.Messages.Datalog.EraseLogRequest(logIdx);
            this.ApplicationModel.ProtocolService.SendMessage(msg);
        }

        public void FormatMemory()
        {
            Comms.Messages.Datalog.FormatMemoryRequest msg = new Comms.Messages.Datalog.FormatMemoryRequest();
            this.ApplicationModel.ProtocolService.SendMessage(msg);
        }


        /// <summary>
        /// Starts a region-by-region download. A region is capped at about 1000 bytes, so
        /// entriesPerRegion is 1000 divided by the size of one entry for this channel count. For
        /// example, a 20-byte entry gives 50 entries per region.
        /// </summary>
        private void LogDetailsReceived(LogModel log)
        {
            int entrySize = LogModel.Entry.GetEntrySize(log.NumChannels);
            int entriesPerRegion = 1000 / entrySize;
            // Clears entries from any earlier download so the regions that follow rebuild the log
            // from entry 0.
            log.Entries.Clear();

            // Reporting is switched off and the channel timeout disabled for the whole download,
            // so region replies are not mixed with report traffic and a long transfer does not
            // trip the timeout. Both are restored when the last region arrives or a region reply fails.
            Comms.Messages.Reporting.SetStateRequest cmd = new Comms.Messages.Reporting.SetStateRequest(false);
            this.ApplicationModel.ProtocolService.SendMessage(cmd);
            this.ApplicationModel.ProtocolService.DisableDeviceChannelTimeout();

            GetLogRegionRequest msg = new GetLogRegionRequest(log.Idx, 0, (uint)entriesPerRegion);
            this.ApplicationModel.ProtocolService.SendMessage(msg);
        }

        /// <summary>
        /// Appends one region and asks for the next one, sized as the smaller of the entries still
        /// missing and one region. Example with 120 entries and 50 per region: after 0+50 it asks
        /// for 50 from 50, after 50+50 it asks for 20 from 100, and after 100+20 nothing is
        /// missing, so reporting and the timeout are restored.
        /// </summary>
        private void LogRegionReceived(LogModel log, uint startIndex, List<LogModel.Entry> entries)
        {
            int entrySize = LogModel.Entry.GetEntrySize(log.NumChannels);
            int entriesPerRegion = 1000 / entrySize;
            // Worked out from the reply's own start and count, so the next request follows on from
            // what actually arrived rather than what was asked for.
            long remainingEntries = Math.Min((long)(log.NumEntries - startIndex - entries.Count()), entriesPerRegion);

            log.AddEntries(entries);

            Logger.LogInfo("{0}:{1}:Received {2} entries starting from {3} for log {4}.",
                nameof(DataloggingController), nameof(LogRegionReceived), entries.Count, startIndex, log.Idx);

            if (remainingEntries != 0)
            {
                GetLogRegionRequest msg = new GetLogRegionRequest(log.Idx, startIndex + (uint)entries.Count(), (uint)remainingEntries);
                this.ApplicationModel.ProtocolService.SendMessage(msg);
            }

            else
            {
                Comms.Messages.Reporting.SetStateRequest cmd = new Comms.Messages.Reporting.SetStateRequest(true);
                this.ApplicationModel.ProtocolService.SendMessage(cmd);
                this.ApplicationModel.ProtocolService.EnableDeviceChannelTimeout();
            }
        }

        /// <summary>
        /// Handles only Datalog responses; requests coming from the device are logged and dropped.
        /// Each case decodes its payload and checks status, where 0x00 means success.
        /// </summary>
        private void MessageHandler(object sender, MessageEventArgs args)
        {
            var frame = args.MessageFrame;
            if (frame.MessageClass != MessageClass.Datalog)
            {
                return;
            }

            if (frame.MessageType == MessageType.Request)
            {
                Logger.LogInfo("{0}:{1}:Not handling requests for now.", nameof(DataloggingController), nameof(MessageHandler));
                return;
            }

            CommandIds messageId = (CommandIds)frame.CommandId;

            switch (messageId)
            {
                case CommandIds.IsSupported:
                    var isSuppCB = new Comms.Messages.Datalog.IsSupportedResponse(frame.Payload.ToArray());
                    if (isSuppCB.status == 0x00) this.Supported = true;
                    else this.Supported = false;

                    IsSupportedChange?.Invoke(Supported);

                    // Runs on every IsSupported reply until some config has been stored. When
                    // unsupported, both calls return without sending anything.
                    if (!Config.Init)
                    {
                        GetConfig();
                        UpdateLogsSummary();
                    }
                    break;

                case CommandIds.SetConfig:
                    var setCfgCB = new Comms.Messages.Datalog.SetConfigResponse(frame.Payload.ToArray());
                    bool success = false;

                    if (setCfgCB.status == 0x00)
                    {
                        // Copies what was requested, not what the ECU reports, so Config shows the
                        // values sent with the last SetConfig.
                        Config.Set(pendingCfg.Frequency, pendingCfg.SwitchActiveState, pendingCfg.LoggedChannels);
                        success = true;
                    }

                    CommandStatusEv?.Invoke(success, "");
                    // Fires whether or not the change was accepted, so listeners redraw from
                    // Config, which keeps its old values after a failure.
                    RefreshConfigEv?.Invoke();
                    break;

                case CommandIds.GetConfig:
                    var cb = new Comms.Messages.Datalog.GetConfigResponse(frame.Payload.ToArray());

                    if (cb.status == 0x00)
                    {
                        Config.Set(cb.Freq, cb.SwitchActiveState, cb.LoggedIds);
                    }

                    RefreshConfigEv?.Invoke();
                    break;

                case CommandIds.GetLogsSummary:
                    var summCb = new Comms.Messages.Datalog.GetLogsSummaryResponse(frame.Payload.ToArray());

                    if (summCb.status == 0x00)
                    {
                        // Replaces the list with one new LogModel per summary, sized to the
                        // reported count.
                        Logs = new List<LogModel>((int)summCb.NumLogs);
                        foreach (LogInfoSumm summary in summCb.LogsSummaries)
                        {
                            LogModel log = new LogModel(summary.Idx, summary.DurationSeconds, summary.NumOfChannels, summary.NumEntries);
                            Logs.Add(log);
                        }
                    }
                    else
                    {
                        // On failure the existing list is emptied rather than kept, and listeners
                        // are still notified.
                        Logs?.Clear();
                    }

                    LogSummariesRcvdEv?.Invoke();
                    break;

                case CommandIds.GetLogDetail:
                    var detailCb = new Comms.Messages.Datalog.GetLogDetailResponse(frame.Payload.ToArray());

                    if (detailCb.status == 0x00)
                    {
                        // The index must be one of the summarised logs. No region has been asked
                        // for yet, so a failed detail reply leaves reporting untouched.
                        LogModel log = GetLogModel(detailCb.Idx);
                        // Channel IDs must be set before LogDetailsReceived, because the entry
                        // size and so the region size depend on the channel count.
                        log.UpdateChannels(detailCb.ChanIds);
                        LogDetailsReceived(log);
                    }
                    break;

                case CommandIds.GetLogRegion:
                    var regCb = new Comms.Messages.Datalog.GetLogRegionResponse(frame.Payload.ToArray());

                    if (regCb.status == 0x00)
                    {
                        LogModel log = GetLogModel(regCb.Idx);
                        LogRegionReceived(log, regCb.StartEntry, regCb.Entries);
                    }
                    else
                    {
                        // A failed region ends the download, so reporting and the channel timeout
                        // are turned back on here, since LogRegionReceived will not run.
                        this.ApplicationModel.ProtocolService.SendMessage(new Comms.Messages.Reporting.SetStateRequest(true));
                        this.ApplicationModel.ProtocolService.EnableDeviceChannelTimeout();
                    }

                    bool succes = (regCb.status == 0x00) ? true : false;
                    // Passes the index just past this region, start plus count, so listeners can
                    // track progress even when the region failed.
                    LogRegionReceivedEv?.Invoke(succes, regCb.Idx, regCb.StartEntry + regCb.NumEntries, "");
                    break;

                case CommandIds.EraseLog:
                    var eraseCb = new Comms.Messages.Datalog.EraseLogResponse(frame.Payload.ToArray());

                    // The erase result is only passed on as true or false, and only when someone
                    // has subscribed.
                    if (EraseLogCbEv != null)
                    {
                        if (eraseCb.status == 0x00) EraseLogCbEv(true);
                        else EraseLogCbEv(false);
                    }
                    break;

                // Start and stop replies are accepted but change no state here.
                case CommandIds.Start:
                    break;
                case CommandIds.Stop:
                    break;
               
            }
        }
    }
}
