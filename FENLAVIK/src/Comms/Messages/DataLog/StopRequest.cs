/*
 * Builds a data-log stop request with no payload bytes and dispatches itself to the visitor's
 * matching Visit overload.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.DataLog
{
    public class StopRequest : MessageRequest
    {
        public StopRequest() :
            base(MessageType.REQ, MessageClass.DataLog, DataLogCommand.Stop)
        {
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
