/*
 * Builds the system-class request for the password-lock state; it adds no payload bytes and
 * reaches its handler through the visitor overload for this type.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Sys
{
    public class PWLockGetStateRequest : MessageRequest
    {
        public PWLockGetStateRequest() : base(MessageType.REQ, MessageClass.Sys, SysCommand.PWLockGetState)
        { }

        public PWLockGetStateRequest(byte[] payload) : base(MessageType.REQ, MessageClass.Sys, SysCommand.PWLockGetState)
        { }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
