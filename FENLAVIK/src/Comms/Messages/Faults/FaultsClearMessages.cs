/*
 * Defines the request and response pair for clearing faults. The request carries only its type,
 * class and command, and the response wraps the returned payload. Each Accept calls the visitor
 * overload that matches its own concrete type.
 */
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Faults {
    public class FaultsClearRequest : MessageRequest {
        public FaultsClearRequest() : base(MessageType.REQ, Enumerations.Class.MessageClass.Faults, FaultsCommand.Clear) {
        }
        public override T Accept<T>(IMessageVisitor<T> visitor) {
            return visitor.Visit(this);
        }
    }
    public class FaultsClearResponse : MessageResponse {
        public bool IsBusy {
            get {
                // True exactly when the status parsed by the base class is ProtocolBusy; no other
                // status is checked.
                return base.Status == MessageStatus.ProtocolBusy;
            }
        }
        /// <summary>
        /// The payload is passed to the base constructor unchanged, and the base class sets Status
        /// from it.
        /// </summary>
        public FaultsClearResponse(byte[] payload) : base(MessageType.RSP, Enumerations.Class.MessageClass.Faults, FaultsCommand.Clear, payload) {
        }
        public override T Accept<T>(IMessageVisitor<T> visitor) {
            return visitor.Visit(this);
        }
    }

}
