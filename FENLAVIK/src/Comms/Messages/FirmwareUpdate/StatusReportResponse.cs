/*
 * Represents a firmware-update status report, which can be built from a status value or from a
 * received payload.
 */
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;

namespace FENLAVIK.Comms.Messages.FirmwareUpdate
{
    /// <summary>
    /// Response containing status of the update
    /// </summary>
    public class StatusReportResponse : MessageResponse
    {
        /// <summary>
        /// Builds an outgoing report from a status alone and adds no payload bytes here.
        /// </summary>
        public StatusReportResponse(MessageStatus status) : base(
            MessageType.RSP,
            MessageClass.FirmwareUpdate,
            FirmwareUpdateCommand.StatusReport,
            status)
        {
        }
        /// <summary>
        /// Wraps a received payload and leaves all decoding to the base constructor.
        /// </summary>
        public StatusReportResponse(byte[] payload) : base(
            MessageType.RSP,
            MessageClass.FirmwareUpdate,
            FirmwareUpdateCommand.StatusReport,
            payload)
        {
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
