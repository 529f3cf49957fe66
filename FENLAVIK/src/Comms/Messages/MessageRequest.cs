/*
 * Base for request frames. Both constructors forward type, class and command to MessageFrame, and
 * the shorter one passes a null payload.
 */
using FENLAVIK.Comms.Messages.DataLog;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages
{
    public abstract class MessageRequest :
        MessageFrame, IMessageRequest
    {
        public MessageRequest(MessageType messageType, MessageClass messageClass, MessageCommand commandId)
            : this(messageType, messageClass, commandId, null)
        { }

        public MessageRequest(
            MessageType messageType, 
            MessageClass messageClass, 
            MessageCommand commandId, 
            byte[] payload)
            : base(messageType, messageClass, commandId, payload)
        {}

    }

    /// <summary>
    /// Fixes the generic request visitor adapter's result type to object so it can serve as the
    /// non-generic IMessageRequestVisitor.
    /// </summary>
    public class MessageRequestVisitorAdapter : MessageRequestVisitorAdapter<object>, IMessageRequestVisitor
    {
    }
}
