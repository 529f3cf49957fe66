/*
 * Builds the trigger-logger request that asks which channels are supported; it carries no payload
 * bytes and dispatches through the visitor.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.TriggerLogger
{
    public class IsSupportedRequest : MessageRequest
    {
		public IsSupportedRequest() : base(MessageType.REQ, MessageClass.TriggerLogger, TriggerLoggerCommand.IsSupported)
		{ }

		public override T Accept<T>(IMessageVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}
	}
}
