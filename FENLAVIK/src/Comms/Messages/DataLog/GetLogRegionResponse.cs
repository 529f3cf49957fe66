/*
 * Decodes a block of log entries. A fixed header names the log, the channel count, the first entry
 * and the entry count, and NumEntries entries follow, each parsed in turn by LogModel.Entry at a
 * moving offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

using FENLAVIK.Models.Datalogging;

using FENLAVIK.Util.Log;

namespace FENLAVIK.Comms.Messages.DataLog
{
    public class GetLogRegionResponse : MessageResponse
    {
        private static ILogger Logger = LogRepository.Instance["Core"];

        public Byte Idx { get; protected set; }
        public UInt16 NumOfChans { get; protected set; }
        public UInt32 StartEntry { get; protected set; }
        public UInt32 NumEntries { get; protected set; }
        public List<LogModel.Entry> Entries { get; protected set; }

        public GetLogRegionResponse(byte[] payload) :
            base(MessageType.RSP, MessageClass.DataLog, DataLogCommand.GetLogRegion, payload)
        {
            // The header is 12 bytes (status 1, index 1, channel count 2, start 4, count 4), so
            // the first entry starts at offset 12.
            Int32 off = 0;
            off += 1; // Skip status
            Idx = payload[off];
            off += 1;
            NumOfChans = BitConverter.ToUInt16(payload, off);
            off += 2;
            StartEntry = BitConverter.ToUInt32(payload, off);
            off += 4;
            NumEntries = BitConverter.ToUInt32(payload, off);
            off += 4;
            Logger.LogInfo("Received {0} ({1})", StartEntry, NumEntries);

            Entries = new List<LogModel.Entry>();
            for (Int32 n = 0; n < NumEntries; ++n)
            {
                var entry = new LogModel.Entry(NumOfChans, payload, off);
                Entries.Insert(n, entry);
                // Each entry is taken to occupy four bytes per value plus four more. With 3
                // values, the next entry starts 16 bytes later, so each entry's offset depends on
                // the size of the one before it.
                off += (entry.Values.Count() + 1) * 4;
            }
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
