/*
 * Parses a log-region reply. The 12-byte header holds status, index, a 16-bit channel count, a
 * 32-bit start entry and a 32-bit entry count. NumEntries records follow in sequence, each built
 * by LogModel.Entry from the current offset and the channel count. Each Entry reports how many
 * bytes it consumed, which advances the cursor.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.Comms.Messages.Datalog
{
    public class GetLogRegionResponse : MessageFrame
    {
        public RspStatus status { get; protected set; }
        public byte Idx { get; protected set; }
        public ushort NumOfChans { get; protected set; }
        public uint StartEntry { get; protected set; }
        public uint NumEntries { get; protected set; }
        public List<Models.Datalogging.LogModel.Entry> Entries { get; protected set; }

        public GetLogRegionResponse(byte[] payload)
            : base(MessageType.RSP, MessageClass.Datalog, (byte)Datalog.CommandIds.GetLogRegion, payload)
        {
            int i = 0;

            status = (RspStatus)payload[i];
            i++;

            Idx = payload[i];
            i++;

            NumOfChans = BitConverter.ToUInt16(payload, i);
            i += 2;

            StartEntry = BitConverter.ToUInt32(payload, i);
            i += 4;

            NumEntries = BitConverter.ToUInt32(payload, i);
            i += 4;

            this.Entries = new List<Models.Datalogging.LogModel.Entry>();
            for (int ee = 0; ee < NumEntries; ee++)
            {
                // Only the start of each entry is bounds-checked here. Running out of bytes before
                // NumEntries entries have been read throws ArgumentException.
                if (i >= payload.Length)
                    throw new ArgumentException("Payload is shorter than the number of entries requires", nameof(payload));

                int read;
                Models.Datalogging.LogModel.Entry entry = new Models.Datalogging.LogModel.Entry(NumOfChans, payload, i, out read);
                Entries.Insert(ee, entry);
                // Advancing by the size the Entry reports keeps the cursor aligned to the next
                // record.
                i += read;
            }
        }
    }
}
