/*
 * Defines the request and response pair for erasing the fault log. The response shows one refusal
 * case through a property based on the frame status. Accept sends each message to the visitor
 * overload for its own type.
 */
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Faults {
    public class FaultsEraseLogRequest : MessageRequest {
        public FaultsEraseLogRequest() : base(MessageType.REQ, Enumerations.Class.MessageClass.Faults, FaultsCommand.EraseLog) {
        }

        public override T Accept<T>(IMessageVisitor<T> visitor) {
            return visitor.Visit(this);
        }
    }
    public class FaultsEraseLogResponse : MessageResponse {
        /// <summary>
        /// Reports the refusal by the same ProtocolBusy status that FaultsClearResponse exposes as
        /// IsBusy; no other field is checked.
        /// </summary>
        public bool IsRefusedEngineRunning {
            get {
                return base.Status == MessageStatus.ProtocolBusy;
            }
        }
        public FaultsEraseLogResponse(byte[] payload) : base(MessageType.RSP, Enumerations.Class.MessageClass.Faults, FaultsCommand.EraseLog, payload) {
        }
        /// <summary>
        /// Visit is resolved on the static type of this, which selects the overload for
        /// FaultsEraseLogResponse.
        /// </summary>
        public override T Accept<T>(IMessageVisitor<T> visitor) {
            return visitor.Visit(this);
        }
    }

}
