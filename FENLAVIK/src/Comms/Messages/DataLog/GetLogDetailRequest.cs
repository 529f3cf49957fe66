/*
 * Builds a data-log request for one log's details, sending the log index as two bytes.
 */
using System;

using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.DataLog
{
    public class GetLogDetailRequest : MessageRequest
    {
        public GetLogDetailRequest(UInt16 idx) :
            base(MessageType.REQ, MessageClass.DataLog, DataLogCommand.GetLogDetail)
        {
            // BitConverter writes the UInt16 in the machine's byte order, so on a little-endian
            // host index 5 goes out as 05 00.
            this.Payload.AddRange(BitConverter.GetBytes(idx));
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
