// Stand-in for the engine control unit (ECU): its fault log. It watches some of its live values
// against limits; a value passing its limit raises the fault (active until Clear) and records an
// occurrence with a freeze frame of every link it reports. The active faults go out as the bits of
// the links FaultLogModel reads (one bit per fault catalogue index, 24 a link).
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.Faults;
using FENLAVIK.Models.Data.Faults;
using FENLAVIK.UI.Model.Faults;

namespace EcuSim
{
    partial class Ecu
    {
        private const ushort FAULT_LOG_CAPACITY = 64;

        /// <summary>
        /// A fault raised when its link passes the limit (rises above it, or falls below it when
        /// Below), with its counters as GetSummary reports them.
        /// </summary>
        private class Watch
        {
            public ushort Code, LinkId;
            public float Limit;
            public bool Below, Passing, Active;
            public ushort Count;
            public uint Lifetime, FirstHours, FirstRtc, LastHours, LastRtc;
        }

        /// <summary>
        /// Rev limiter (901) above 7500 rpm; Battery low (711) below 7 V, the limit its catalogue
        /// text names. While the battery is below it the engine stalls (RPM 0), so the log can be
        /// erased then.
        /// </summary>
        private readonly Watch[] watches =
        {
            new Watch { Code = 901, LinkId = FaultLogModel.RPM_LINK_ID, Limit = 7500 },
            new Watch { Code = 711, LinkId = 18, Limit = 7, Below = true },
        };

        private readonly List<byte[]> faultRecords = new List<byte[]>();
        private readonly object faultLock = new object();
        private uint faultSeq;
        private ushort faultsDropped;
        private double engineSeconds;
        private bool stalled;

        private byte[] AnswerFaults(Request r)
        {
            byte[] p = r.Payload;
            lock (faultLock)
            {
                if (r.Command == FaultsCommand.GetInfo)
                {
                    Log("Faults GetInfo: {0} record(s)", faultRecords.Count);
                    return new FaultsGetInfoResponse(Status(MessageStatus.Success)
                        .Concat(U16(FaultCatalogue.VERSION)).Concat(U16(watches.Length)).Concat(U16(FaultLogRecord.HEADER_SIZE + 4 * links.Length))
                        .Concat(U16(4 * links.Length)).Concat(U16(links.Length)).Concat(U16(FAULT_LOG_CAPACITY)).Concat(U16(faultRecords.Count))
                        .Concat(U16(watches.Length)).Concat(BitConverter.GetBytes(EngineHoursX100()))
                        .Concat(new byte[] { (byte)FaultLogMode.FaultsAndEvents, (byte)FaultLogStatus.Ok }).Concat(U16(faultsDropped)).ToArray()).ToArray();
                }
                if (r.Command == FaultsCommand.GetFrameLayout && p.Length >= 4)
                {
                    // Each reported link as a 4-byte float.
                    return new FaultsGetFrameLayoutResponse(Page(p, links, l => U16(l.Id).Concat(new byte[] { 4 }))).ToArray();
                }
                if (r.Command == FaultsCommand.GetSummary && p.Length >= 4)
                {
                    return new FaultsGetSummaryResponse(Page(p, watches, w => U16(w.Code)
                        .Concat(new byte[] { (byte)(w.Active ? FaultState.Active : FaultState.Idle), (byte)FaultCatalogue.Lookup(w.Code).Severity })
                        .Concat(U16(w.Count)).Concat(new[] { w.Lifetime, w.FirstHours, w.FirstRtc, w.LastHours, w.LastRtc }.SelectMany(BitConverter.GetBytes)))).ToArray();
                }
                if (r.Command == FaultsCommand.GetOccurrence && p.Length >= 2)
                {
                    // Newest first; past the oldest: InvalidParam, which the program reads as end of history.
                    ushort ordinal = BitConverter.ToUInt16(p, 0);
                    if (ordinal >= faultRecords.Count)
                    {
                        return Reply(r, MessageStatus.InvalidParam);
                    }
                    byte[] record = faultRecords[faultRecords.Count - 1 - ordinal];
                    return new FaultsGetOccurrenceResponse(Status(MessageStatus.Success).Concat(U16(ordinal)).Concat(U16(record.Length)).Concat(record).ToArray()).ToArray();
                }
                if (r.Command == FaultsCommand.Clear)
                {
                    // The active faults and their counters; lifetime counts and the history stay.
                    Log("Faults Clear");
                    foreach (Watch w in watches)
                    {
                        w.Active = false;
                        w.Count = 0;
                    }
                    AddFaultRecord(FaultRecordType.Clear, 0, 0, 0, new byte[0]);
                    return new FaultsClearResponse(Status(MessageStatus.Success)).ToArray();
                }
                if (r.Command == FaultsCommand.EraseLog)
                {
                    // Refused while the engine runs (ProtocolBusy); engine hours are kept.
                    if (LiveValue(FaultLogModel.RPM_LINK_ID) > 0)
                    {
                        Log("Faults EraseLog: refused, engine running");
                        return new FaultsEraseLogResponse(Status(MessageStatus.ProtocolBusy)).ToArray();
                    }
                    Log("Faults EraseLog");
                    faultRecords.Clear();
                    faultsDropped = 0;
                    foreach (Watch w in watches)
                    {
                        w.Active = false;
                        w.Count = 0;
                        w.Lifetime = w.FirstHours = w.FirstRtc = w.LastHours = w.LastRtc = 0;
                    }
                    return new FaultsEraseLogResponse(Status(MessageStatus.Success)).ToArray();
                }
            }
            Log("Faults {0}: unsupported", r.Command);
            return Reply(r, MessageStatus.UnsupportedRequest);
        }

        /// <summary>
        /// Every report period (100 ms) once the program has made contact.
        /// </summary>
        private void TickFaults()
        {
            lock (faultLock)
            {
                if (LiveValue(FaultLogModel.RPM_LINK_ID) > 0)
                {
                    engineSeconds += REPORT_PERIOD_MS / 1000.0;
                }
                foreach (Watch w in watches)
                {
                    float value = LiveValue(w.LinkId);
                    bool passing = w.Below ? value < w.Limit : value > w.Limit;
                    if (passing && !w.Passing && !w.Active)
                    {
                        RaiseFault(w);
                    }
                    w.Passing = passing;
                }

                // Battery low: the engine stalls (RPM 0) while it lasts.
                if (watches[1].Passing != stalled)
                {
                    stalled = watches[1].Passing;
                    Log("engine {0}", stalled ? "stalled: battery low" : "running");
                    if (stalled)
                    {
                        stateValues[FaultLogModel.RPM_LINK_ID] = 0;
                    }
                    else
                    {
                        stateValues.TryRemove(FaultLogModel.RPM_LINK_ID, out float rpm);
                    }
                }

                int[] bits = new int[3];
                foreach (Watch w in watches.Where(w => w.Active))
                {
                    int index = FaultCatalogue.Lookup(w.Code).Index;
                    bits[index / FaultFrameDecoder.BITS_PER_LINK] |= 1 << (index % FaultFrameDecoder.BITS_PER_LINK);
                }
                for (int i = 0; i < bits.Length; i++)
                {
                    stateValues[(ushort)(FaultLogModel.ACTIVE_BITS_0_LINK_ID + i)] = bits[i];
                }
            }
        }

        private void RaiseFault(Watch w)
        {
            uint hours = EngineHoursX100();
            uint rtc = RtcMinutes();
            w.Active = true;
            w.Count++;
            if (++w.Lifetime == 1)
            {
                w.FirstHours = hours;
                w.FirstRtc = rtc;
            }
            w.LastHours = hours;
            w.LastRtc = rtc;
            Log("fault {0} {1}: {2} passed {3}", w.Code, FaultCatalogue.Lookup(w.Code).Name, LiveValue(w.LinkId), w.Limit);
            AddFaultRecord(FaultRecordType.Occurrence, w.Code, w.Count, w.Lifetime, links.SelectMany(l => BitConverter.GetBytes(LiveValue(l.Id))).ToArray());
        }

        /// <summary>
        /// A record as FaultLogRecord reads it: the 28-byte header, then the body. A full log drops it.
        /// </summary>
        private void AddFaultRecord(FaultRecordType type, ushort code, ushort count, uint lifetime, byte[] body)
        {
            if (faultRecords.Count >= FAULT_LOG_CAPACITY)
            {
                faultsDropped++;
                return;
            }
            faultRecords.Add(U16(FaultLogRecord.MAGIC).Concat(new byte[] { (byte)type, (byte)FaultCatalogue.VERSION })
                .Concat(BitConverter.GetBytes(++faultSeq)).Concat(U16(code)).Concat(U16(count)).Concat(BitConverter.GetBytes(lifetime))
                .Concat(BitConverter.GetBytes(EngineHoursX100())).Concat(BitConverter.GetBytes(RtcMinutes()))
                .Concat(U16(body.Length)).Concat(U16(FaultLogRecord.HEADER_SIZE + 4 * links.Length)).Concat(body).ToArray());
        }

        /// <summary>
        /// A paged reply: status, start, number, total, then the entries from start.
        /// </summary>
        private static byte[] Page<T>(byte[] p, T[] all, Func<T, IEnumerable<byte>> entry)
        {
            ushort start = BitConverter.ToUInt16(p, 0);
            T[] page = all.Skip(start).Take(BitConverter.ToUInt16(p, 2)).ToArray();
            return Status(MessageStatus.Success).Concat(U16(start)).Concat(U16(page.Length)).Concat(U16(all.Length)).Concat(page.SelectMany(entry)).ToArray();
        }

        private static byte[] U16(int value)
        {
            return BitConverter.GetBytes((ushort)value);
        }

        private uint EngineHoursX100()
        {
            return (uint)(engineSeconds / 36);
        }

        /// <summary>
        /// The unit's clock in minutes from 2020-01-01 (FaultStamps).
        /// </summary>
        private static uint RtcMinutes()
        {
            return (uint)(DateTime.Now - FaultStamps.RtcEpoch).TotalMinutes;
        }
    }
}
