/*
 * Wraps the reply to a disable-table request, handing the raw payload to the entity response base
 * class and adding no parsing of its own.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Tables
{
    public class DisableTableResponse : EntityMessageResponse
    {
        public DisableTableResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Tables, TablesCommand.DisableTable, payload)
        {}

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
