/*
 * A message frame that also carries a MessageStatus, which is what sets a response apart here.
 */
using FENLAVIK.Comms.Messages.Enumerations.Status;

namespace FENLAVIK.Comms.Messages
{
	public interface IMessageResponse : IMessageFrame
	{

		MessageStatus Status { get; }
	}
}
