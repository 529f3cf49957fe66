/*
 * Wraps the reply to the fault log info request, building a FaultLogInfo that starts at offset 1,
 * just after the leading byte.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Models.Data.Faults;

namespace FENLAVIK.Comms.Messages.Faults
{
    public class FaultsGetInfoResponse : MessageResponse
    {
        public FaultLogInfo Info
        {
            get;
            protected set;
        }

        public FaultsGetInfoResponse(byte[] payload) : base(
           MessageType.RSP,
           MessageClass.Faults,
           FaultsCommand.GetInfo,
           payload)
        {
            // Parsing needs a successful status and at least 25 bytes; if either fails, Info stays
            // null and callers must check for that.
            if (Status.IsSuccessful() && payload.Length >= 25)
            {
                Info = new FaultLogInfo(payload, 1);
            }
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
