/*
 * Datalog request for a slice of one log. The payload is a log index byte, then a 32-bit start
 * entry and a 32-bit entry count, in machine byte order. That makes 9 payload bytes in all.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.Comms.Messages.Datalog
{
    public class GetLogRegionRequest : MessageFrame
    {
        public GetLogRegionRequest(byte LogIdx, uint StartEntry, uint NumEntries) : base(MessageType.REQ, MessageClass.Datalog, (byte)Datalog.CommandIds.GetLogRegion)
        {
            Payload.Add(LogIdx);
            Payload.AddRange(BitConverter.GetBytes(StartEntry));
            Payload.AddRange(BitConverter.GetBytes(NumEntries));
        }
    }
}
