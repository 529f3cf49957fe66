/*
 * Holds the DBW set-duty response; the raw payload goes to the MessageResponse base, and Accept
 * hands the message to the visitor's matching Visit overload.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.DBW
{
    public class SetDBWDutyResponse : MessageResponse
    {
        public SetDBWDutyResponse(byte[] payload) : 
            base(MessageType.RSP, MessageClass.DBW, DBWCommand.SetDBWDuty, payload)
        {
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
