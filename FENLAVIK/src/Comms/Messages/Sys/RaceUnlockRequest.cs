/*
 * Builds the system-class race-unlock request, appending the supplied encoded UUID bytes unchanged
 * as the whole payload; a null array makes AddRange throw.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Sys
{
    public class RaceUnlockRequest : MessageRequest
    {
        public RaceUnlockRequest(byte[] encUUID) : base(MessageType.REQ, MessageClass.Sys, SysCommand.RaceUnlock)
        {
            Payload.AddRange(encUUID);
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
