/*
 * Represents the Reporting SendAck message, built either from a status value or from a raw
 * payload.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Reporting
{
    public class SendAckResponse : MessageResponse
    {

        /// <summary>
        /// Neither constructor adds payload bytes or parses fields; everything beyond class and
        /// command is left to the base.
        /// </summary>
        public SendAckResponse(MessageStatus status) : base(
            MessageType.REQ,
            MessageClass.Reporting,
            ReportingCommand.SendAck,
            status)
        {
        }

        public SendAckResponse(byte[] payload) : base(
            MessageType.REQ,
            MessageClass.Reporting,
            ReportingCommand.SendAck,
            payload)
        {
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
