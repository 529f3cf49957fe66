/*
 * A parameterless request for the reserved CAN identifiers: it carries only the REQ type, Drivers
 * class and GetCanReservedIds command, and dispatches itself to the visitor's matching Visit
 * overload.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Drivers
{
    public class GetCanReservedIdsRequest : MessageRequest
    {
        public GetCanReservedIdsRequest() : base(MessageType.REQ, MessageClass.Drivers,
            DriversCommand.GetCanReservedIds)
        {
            return;
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
