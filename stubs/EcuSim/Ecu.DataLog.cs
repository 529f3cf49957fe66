// Stand-in for the engine control unit (ECU): its on-board data log. It keeps a logging
// configuration and a small in-memory log store; while started it records its own live link values
// at the configured frequency, and reports idle/logging on the status link DataLoggingModel reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.DataLog;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Models.Datalogging;
using FENLAVIK.UI.Model.Logging.OnBoard;

namespace EcuSim
{
    partial class Ecu
    {
        /// <summary>
        /// The limits IsSupported reports, and the size of the log memory (a full memory ends the
        /// recording).
        /// </summary>
        private const ushort LOG_MAX_FREQUENCY = 50;
        private const ushort LOG_MAX_CHANNELS = 8;
        private const int LOG_MEMORY_BYTES = 512 * 1024;

        private class StoredLog
        {
            public byte Id;
            public DateTime Started;
            public float DurationSeconds;
            public ushort[] Channels;
            /// <summary>Per entry: milliseconds since the start, then one value per channel.</summary>
            public List<float[]> Entries = new List<float[]>();
        }

        private readonly List<StoredLog> storedLogs = new List<StoredLog>();
        private ushort logFrequency = 10;
        private bool logSwitchActiveState;
        /// <summary>Until configured, the DEF's standard logging links the tree shows.</summary>
        private List<ushort> logChannels;
        private StoredLog recording;
        private Timer recorder;

        private byte[] AnswerDataLog(Request r)
        {
            byte cmd = r.Command;
            byte[] p = r.Payload;
            lock (storedLogs)
            {
                logChannels = logChannels ?? links.Where(l => l.StandardLogging && l.ViewInTree).Select(l => l.Id).Take(LOG_MAX_CHANNELS).ToList();
                if (cmd == DataLogCommand.IsSupported)
                {
                    Log("DataLog IsSupported: up to {0} Hz, {1} channels", LOG_MAX_FREQUENCY, LOG_MAX_CHANNELS);
                    return new IsSupportedResponse(Status(MessageStatus.Success).Concat(BitConverter.GetBytes(LOG_MAX_FREQUENCY)).Concat(BitConverter.GetBytes(LOG_MAX_CHANNELS)).ToArray()).ToArray();
                }
                if (cmd == DataLogCommand.GetConfig)
                {
                    Log("DataLog GetConfig: {0} Hz, channels {1}", logFrequency, string.Join(",", logChannels));
                    return new GetConfigResponse(Status(MessageStatus.Success).Concat(LogConfig(logFrequency, logSwitchActiveState, logChannels)).ToArray()).ToArray();
                }
                if (cmd == DataLogCommand.SetConfig)
                {
                    // Frequency, channel count, switch byte, then the channel ids.
                    ushort frequency = BitConverter.ToUInt16(p, 0);
                    List<ushort> channels = Enumerable.Range(0, BitConverter.ToUInt16(p, 2)).Select(i => BitConverter.ToUInt16(p, 5 + 2 * i)).ToList();
                    bool valid = frequency >= 1 && frequency <= LOG_MAX_FREQUENCY && channels.Count <= LOG_MAX_CHANNELS && channels.All(id => links.Any(l => l.Id == id));
                    Log("DataLog SetConfig {0} Hz, channels {1}: {2}", frequency, string.Join(",", channels), valid ? "taken" : "refused");
                    if (valid)
                    {
                        logFrequency = frequency;
                        logSwitchActiveState = p[4] != 0;
                        logChannels = channels;
                    }
                    return new SetConfigResponse(Status(valid ? MessageStatus.Success : MessageStatus.InvalidParam)).ToArray();
                }
                if (cmd == DataLogCommand.Start)
                {
                    MessageStatus status = recording != null ? MessageStatus.Failure
                        : logChannels.Count == 0 ? MessageStatus.InvalidParam
                        : storedLogs.Any(l => l.Id == byte.MaxValue) || LogMemoryUsed() + EntrySize(logChannels.Count) > LOG_MEMORY_BYTES ? MessageStatus.InsufficientMemory
                        : MessageStatus.Success;
                    if (status == MessageStatus.Success)
                    {
                        recording = new StoredLog { Id = (byte)(storedLogs.Count == 0 ? 1 : storedLogs.Max(l => l.Id) + 1), Started = DateTime.Now, Channels = logChannels.ToArray() };
                        storedLogs.Add(recording);
                        recorder = new Timer(state => Record((StoredLog)state), recording, 0, 1000 / logFrequency);
                    }
                    Log("DataLog Start: {0}", status == MessageStatus.Success ? "log " + recording.Id + " at " + logFrequency + " Hz" : status.ToString());
                    return new StartResponse(Status(status)).ToArray();
                }
                if (cmd == DataLogCommand.Stop)
                {
                    Log("DataLog Stop: {0}", recording != null ? "log " + recording.Id : "not logging");
                    return new StopResponse(Status(StopRecording() ? MessageStatus.Success : MessageStatus.Failure)).ToArray();
                }
                if (cmd == DataLogCommand.GetLogsSummary)
                {
                    // Count, memory used and free, then the logs.
                    Log("DataLog GetLogsSummary: {0} log(s)", storedLogs.Count);
                    List<byte> payload = new List<byte>(Status(MessageStatus.Success));
                    payload.AddRange(BitConverter.GetBytes((ushort)storedLogs.Count));
                    payload.AddRange(BitConverter.GetBytes((uint)LogMemoryUsed()));
                    payload.AddRange(BitConverter.GetBytes((uint)(LOG_MEMORY_BYTES - LogMemoryUsed())));
                    storedLogs.ForEach(l => payload.AddRange(LogInfoBytes(l)));
                    return new GetLogsSummaryResponse(payload.ToArray()).ToArray();
                }

                StoredLog log = p.Length > 0 ? storedLogs.FirstOrDefault(l => l.Id == p[0]) : null;
                if (cmd == DataLogCommand.FormatMemory || cmd == DataLogCommand.EraseLog)
                {
                    // The log being recorded stays.
                    bool done = cmd == DataLogCommand.FormatMemory ? recording == null : log != null && log != recording;
                    if (done)
                    {
                        storedLogs.RemoveAll(l => cmd == DataLogCommand.FormatMemory || l == log);
                    }
                    Log("DataLog {0} {1}: {2}", cmd == DataLogCommand.FormatMemory ? "FormatMemory" : "EraseLog", p.Length > 0 ? p[0].ToString() : "", done ? "done" : "refused");
                    MessageStatus status = done ? MessageStatus.Success : MessageStatus.Failure;
                    return cmd == DataLogCommand.FormatMemory ? new FormatMemoryResponse(Status(status)).ToArray() : new EraseLogResponse(Status(status).Concat(p.Take(1)).ToArray()).ToArray();
                }
                if (cmd == DataLogCommand.GetLogDetail && log != null)
                {
                    // The summary, then the channel ids.
                    Log("DataLog GetLogDetail {0}", log.Id);
                    return new GetLogDetailResponse(Status(MessageStatus.Success).Concat(LogInfoBytes(log)).Concat(log.Channels.SelectMany(id => BitConverter.GetBytes(id))).ToArray()).ToArray();
                }
                if (cmd == DataLogCommand.GetLogRegion && log != null)
                {
                    // Log index, channel count, first entry and entry count, then per entry its
                    // time in ms and one float per channel (LogModel.Entry).
                    uint start = BitConverter.ToUInt32(p, 1);
                    uint count = (uint)Math.Max(0, Math.Min(BitConverter.ToUInt32(p, 5), (long)log.Entries.Count - start));
                    Log("DataLog GetLogRegion {0}: entries {1} to {2}", log.Id, start, start + count);
                    List<byte> payload = new List<byte>(Status(count > 0 ? MessageStatus.Success : MessageStatus.InvalidParam));
                    payload.Add(log.Id);
                    payload.AddRange(BitConverter.GetBytes((ushort)log.Channels.Length));
                    payload.AddRange(BitConverter.GetBytes(start));
                    payload.AddRange(BitConverter.GetBytes(count));
                    payload.AddRange(log.Entries.Skip((int)start).Take((int)count).SelectMany(e => e).SelectMany(f => BitConverter.GetBytes(f)));
                    return new GetLogRegionResponse(payload.ToArray()).ToArray();
                }
            }

            Log("DataLog {0}: unsupported or no such log", r.Command);
            return Reply(r, MessageStatus.InvalidParam);
        }

        /// <summary>
        /// Every report period (100 ms) once the program has made contact: the status link shows
        /// whether a log is being recorded.
        /// </summary>
        private void TickDataLog()
        {
            stateValues[DataLoggingModel.STATUS_LINK_ID] = recording != null ? DataLoggingModel.STATUS_LOGGING : DataLoggingModel.STATUS_IDLE;
        }

        /// <summary>
        /// One entry of the live values of the log's channels, on the recorder's timer; a full
        /// memory ends the recording.
        /// </summary>
        private void Record(StoredLog log)
        {
            lock (storedLogs)
            {
                if (log != recording)
                {
                    return;
                }
                if (LogMemoryUsed() + EntrySize(log.Channels.Length) > LOG_MEMORY_BYTES)
                {
                    Log("DataLog: memory full, log {0} ends", log.Id);
                    StopRecording();
                    return;
                }
                float ms = (float)(DateTime.Now - log.Started).TotalMilliseconds;
                log.Entries.Add(new[] { ms }.Concat(log.Channels.Select(id => LiveValue(id))).ToArray());
                log.DurationSeconds = ms / 1000f;
            }
        }

        /// <summary>
        /// False when no log is being recorded.
        /// </summary>
        private bool StopRecording()
        {
            if (recording == null)
            {
                return false;
            }
            recorder.Dispose();
            recording.DurationSeconds = (float)(DateTime.Now - recording.Started).TotalSeconds;
            recording = null;
            return true;
        }

        private int LogMemoryUsed()
        {
            return storedLogs.Sum(l => l.Entries.Count * EntrySize(l.Channels.Length));
        }

        private static int EntrySize(int channels)
        {
            return LogModel.Entry.GetEntrySize((ushort)channels);
        }

        /// <summary>
        /// Frequency, channel count, switch byte, then the channel ids (GetConfigResponse after its
        /// status byte).
        /// </summary>
        private static byte[] LogConfig(ushort frequency, bool switchActiveState, List<ushort> channels)
        {
            return BitConverter.GetBytes(frequency)
                .Concat(BitConverter.GetBytes((ushort)channels.Count))
                .Concat(new[] { (byte)(switchActiveState ? 1 : 0) })
                .Concat(channels.SelectMany(id => BitConverter.GetBytes(id)))
                .ToArray();
        }

        /// <summary>
        /// The 17 bytes LogInfo reads: id, day, month, year, hour, minute, duration, entries,
        /// channels.
        /// </summary>
        private static byte[] LogInfoBytes(StoredLog log)
        {
            List<byte> bytes = new List<byte> { log.Id, (byte)log.Started.Day, (byte)log.Started.Month };
            bytes.AddRange(BitConverter.GetBytes((ushort)log.Started.Year));
            bytes.Add((byte)log.Started.Hour);
            bytes.Add((byte)log.Started.Minute);
            bytes.AddRange(BitConverter.GetBytes(log.DurationSeconds));
            bytes.AddRange(BitConverter.GetBytes((uint)log.Entries.Count));
            bytes.AddRange(BitConverter.GetBytes((ushort)log.Channels.Length));
            return bytes.ToArray();
        }
    }
}
