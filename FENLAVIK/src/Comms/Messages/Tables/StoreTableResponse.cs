/*
 * Wraps the reply to a StoreInNVM request, passing the payload unchanged to the entity response
 * base class; ToString adds the command and table id.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Tables
{
    public class StoreTableResponse : EntityMessageResponse
    {
        public StoreTableResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Tables, TablesCommand.StoreInNVM, payload)
        {}

        public override string ToString()
        {
            return base.ToString() + " " + Command + " " + Id;
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
