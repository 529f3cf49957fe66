/*
 * Wraps the race-unlock reply, tagging the raw payload as a system-class response for the base
 * class without reading any fields from it.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Sys
{
    public class RaceUnlockResponse : MessageResponse
    {
        public RaceUnlockResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Sys, SysCommand.RaceUnlock, payload)
        {}

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
