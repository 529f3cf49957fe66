/*
 * Datalog GetLogDetail request. The payload is the 16-bit index, written as two bytes in machine
 * byte order.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.Comms.Messages.Datalog
{
    public class GetLogDetailRequest : MessageFrame
    {
        public GetLogDetailRequest(ushort idx) : base(MessageType.REQ, MessageClass.Datalog, (byte)Datalog.CommandIds.GetLogDetail)
        {
            Payload.AddRange(BitConverter.GetBytes(idx));
        }
    }
}
