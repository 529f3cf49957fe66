/*
 * Builds the table-class request to enable one table; the id given to the entity base class is its
 * only content, with nothing appended here.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Tables
{
    public class EnableTableRequest : EntityMessageRequest
    {
        public EnableTableRequest(ushort id) : base(MessageType.REQ, MessageClass.Tables, TablesCommand.EnableTable, id)
        { }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
