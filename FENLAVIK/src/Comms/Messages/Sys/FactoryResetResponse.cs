/*
 * Wraps the reply to a factory reset. The base class receives the raw payload tagged as a
 * system-class response, and this class reads no fields from it.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Sys
{
    public class FactoryResetResponse : MessageResponse
    {
        public FactoryResetResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Sys, SysCommand.FactoryReset, payload)
        {}

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
