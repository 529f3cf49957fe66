/*
 * Builds the fault log info request. It carries only its type, class and command and adds no
 * payload bytes of its own, and Accept passes it to the matching visitor overload.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Faults
{
    public class FaultsGetInfoRequest : MessageRequest
    {
        public FaultsGetInfoRequest() : base(
           MessageType.REQ,
           MessageClass.Faults,
           FaultsCommand.GetInfo)
        {
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
