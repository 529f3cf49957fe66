/*
 * Builds a data-log erase request whose single payload byte is the index of the log to erase, and
 * dispatches itself to a visitor.
 */
using System;

using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.DataLog
{
    public class EraseLogRequest : MessageRequest
    {
        public EraseLogRequest(Byte LogIdx) :
            base(MessageType.REQ, MessageClass.DataLog, DataLogCommand.EraseLog)
        {
            this.Payload.Add(LogIdx);
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)

        {
            return visitor.Visit(this);
        }
    }
}
