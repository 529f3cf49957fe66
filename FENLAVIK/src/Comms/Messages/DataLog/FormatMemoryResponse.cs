/*
 * Wraps the data-log format-memory response, handing the whole payload to the MessageResponse base
 * without decoding any field.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.DataLog
{
    public class FormatMemoryResponse : MessageResponse
    {
        public FormatMemoryResponse(byte[] payload) :
            base(MessageType.RSP, MessageClass.DataLog, DataLogCommand.FormatMemory, payload)
        {
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
