/*
 * Wraps the data-log start response, handing the payload to the MessageResponse base without
 * decoding any field of it.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.DataLog
{
    public class StartResponse : MessageResponse
    {
        public StartResponse(byte[] payload) :
            base(MessageType.RSP, MessageClass.DataLog, DataLogCommand.Start, payload)
        {
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
