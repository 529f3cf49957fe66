/*
 * Wraps the reply to an enable-table request; all decoding is left to the entity response base
 * class, which receives the payload unchanged.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Tables
{
    public class EnableTableResponse : EntityMessageResponse
    {
        public EnableTableResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Tables, TablesCommand.EnableTable, payload)
        {}

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
