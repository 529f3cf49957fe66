// Stand-in for the engine control unit (ECU): its trigger logger.
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.Models.Data.DataLink;

namespace EcuSim
{
    partial class Ecu
    {
        /// <summary>
        /// The unit's trigger inputs: a 36-1 crank wheel (a tooth every 10°, tooth 35 missing) and
        /// one cam tooth per 720° cycle, at 450°. The unit logs the rising edge of each tooth (the
        /// program draws the falling one); gaps are counted in ticks of TL_FREQ.
        /// </summary>
        private const uint TL_FREQ = 1000000;
        private const byte TL_CHANNELS = 0x03;
        private readonly object tlLock = new object();
        private volatile bool tlCapturing;
        private byte tlMask;
        private double tlAngle, tlTicks, tlLastEdge;
        private DateTime tlLastTick;
        private TriggerLoggerSyncState tlSync;

        private byte[] AnswerTriggerLogger(Request r)
        {
            TriggerLoggerCommand command = r.Command;
            if (command == TriggerLoggerCommand.SetState && r.Payload.Length >= 2)
            {
                lock (tlLock)
                {
                    bool on = r.Payload[0] != 0;
                    tlMask = (byte)(r.Payload[1] & TL_CHANNELS);
                    Log("TriggerLogger SetState {0}, channels 0x{1:X2}", on ? "on" : "off", tlMask);
                    // The reply goes out before the first report, which the program reads with its frequency.
                    Write(new SetStateResponse(Status(MessageStatus.Success).Concat(new byte[] { (byte)(on ? 1 : 0), tlMask }).Concat(BitConverter.GetBytes(TL_FREQ)).ToArray()).ToArray());
                    // The wheel's decoder starts over with each capture: no sync until it sees the gap.
                    tlAngle = tlTicks = tlLastEdge = 0;
                    tlSync = TriggerLoggerSyncState.NotSynced;
                    tlLastTick = DateTime.UtcNow;
                    tlCapturing = on;
                    return null;
                }
            }
            if (command == TriggerLoggerCommand.IsSupported)
            {
                Log("TriggerLogger IsSupported: crank and cam A");
                return new IsSupportedResponse(Status(MessageStatus.Success).Concat(new byte[] { TL_CHANNELS }).ToArray()).ToArray();
            }
            Log("TriggerLogger {0}: unsupported", r.Command);
            return Reply(r, MessageStatus.UnsupportedRequest);
        }

        /// <summary>
        /// Every report period (100 ms) once the program has made contact: while capture runs, turns
        /// the wheel by the engine speed the unit reports over the time gone by, and sends a Report
        /// with every edge passed (channel, level, sync state, gap since the entry before).
        /// </summary>
        private void TickTriggerLogger()
        {
            if (!tlCapturing)
            {
                return;
            }
            lock (tlLock)
            {
                DateTime now = DateTime.UtcNow;
                double seconds = (now - tlLastTick).TotalSeconds;
                tlLastTick = now;
                double degreesPerTick = LiveValue(LinkByKey(DataLinkKey.RPM) ?? 0) * 6.0 / TL_FREQ;
                double end = tlAngle + degreesPerTick * TL_FREQ * seconds;
                List<byte> entries = new List<byte>();
                Action<TriggerLoggerChannelId, double> add = (channel, edge) =>
                {
                    if ((tlMask >> (int)channel & 1) == 0)
                    {
                        return;
                    }
                    ushort gap = (ushort)Math.Min(ushort.MaxValue, Math.Round(tlTicks + (edge - tlAngle) / degreesPerTick - tlLastEdge));
                    tlLastEdge += gap;
                    entries.Add((byte)((int)channel | 0x08 | (int)tlSync << 4));
                    entries.AddRange(BitConverter.GetBytes(gap));
                };
                for (double edge = Math.Floor(tlAngle / 10) * 10 + 10; edge <= end; edge += 10)
                {
                    int tooth = (int)(edge / 10) % 72;
                    if (tooth % 36 == 35)
                    {
                        continue;
                    }
                    // The decoder syncs on the first tooth after the gap, and fully on the cam after that.
                    if (tooth % 36 == 0 && tlSync == TriggerLoggerSyncState.NotSynced)
                    {
                        tlSync = TriggerLoggerSyncState.CrankSynced;
                    }
                    add(TriggerLoggerChannelId.Crank, edge);
                    if (tooth == 45)
                    {
                        tlSync = tlSync == TriggerLoggerSyncState.CrankSynced ? TriggerLoggerSyncState.FullySyncedReporting : tlSync;
                        add(TriggerLoggerChannelId.CamA, edge);
                    }
                }
                tlTicks += TL_FREQ * seconds;
                tlAngle = end % 720;
                Write(new ReportResponse(Status(MessageStatus.Success).Concat(BitConverter.GetBytes((ushort)(entries.Count / 3))).Concat(entries).ToArray()).ToArray());
            }
        }
    }
}
