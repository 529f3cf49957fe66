/*
 * Builds a data-log request for a run of consecutive entries from one log.
 */
using System;
using System.Collections.Generic;

using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.DataLog
{
    public class GetLogRegionRequest : MessageRequest
    {
        public GetLogRegionRequest(Byte LogIdx, UInt32 StartEntry, UInt32 NumEntries) :
            base(MessageType.REQ, MessageClass.DataLog, DataLogCommand.GetLogRegion)
        {
            // The payload is nine bytes: the log index, then the first entry number and the entry
            // count as four-byte values in machine byte order. For example, this could ask for log
            // 2 from entry 100 for 50 entries.
            this.Payload.Add(LogIdx);
            this.Payload.AddRange(BitConverter.GetBytes(StartEntry));
            this.Payload.AddRange(BitConverter.GetBytes(NumEntries));
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)

        {
            return visitor.Visit(this);
        }
    }
}
