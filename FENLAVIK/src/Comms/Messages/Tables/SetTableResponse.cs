/*
 * Wraps the reply to a whole-table write; the payload goes unchanged to the entity response base
 * class, and ToString appends the command and table id.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Tables
{
    public class SetTableResponse : EntityMessageResponse
    {
        public SetTableResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Tables, TablesCommand.SetTable, payload)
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
