/*
 * Represents the reply to a store-in-NVM request for a driver; the payload is handed unchanged to
 * the entity response base with RSP, Drivers and StoreInNVM, and the class itself adds only a
 * ToString suffix and visitor dispatch.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Drivers
{
    public class StoreDriverResponse : EntityMessageResponse
    {
        public StoreDriverResponse(byte[] payload) :
            base(MessageType.RSP, MessageClass.Drivers, DriversCommand.StoreInNVM, payload)
        {
            return;
        }

        public override string ToString()
        {
            return base.ToString() + " " + Command?.ToString() + " " + Id;
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
