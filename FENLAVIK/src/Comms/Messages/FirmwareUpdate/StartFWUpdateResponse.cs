/*
 * Wraps the device's reply to the start-firmware-update request. The constructor passes the raw
 * payload to the base and parses nothing itself, so only what the base exposes is available.
 */
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;

namespace FENLAVIK.Comms.Messages.FirmwareUpdate
{
    public class StartFWUpdateResponse : MessageResponse
    {
        public StartFWUpdateResponse(byte[] payload) : base(
            MessageType.RSP,
            MessageClass.FirmwareUpdate,
            FirmwareUpdateCommand.StartFirmwareUpdate,
            payload)
        {
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
