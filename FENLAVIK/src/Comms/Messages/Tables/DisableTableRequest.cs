/*
 * Builds the table-class request to disable one table, identified only by the id passed to the
 * entity base class; no other payload is added.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Tables
{
    public class DisableTableRequest : EntityMessageRequest
    {
        public DisableTableRequest(ushort id) : base(MessageType.REQ, MessageClass.Tables, TablesCommand.DisableTable, id)
        {}

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
