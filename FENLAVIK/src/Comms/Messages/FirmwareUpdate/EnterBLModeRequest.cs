/*
 * Builds the firmware-update EnterBLMode request, which adds no payload bytes. Only its type,
 * class and command identify it, and Accept routes it to the matching visitor.
 */
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;

namespace FENLAVIK.Comms.Messages.FirmwareUpdate
{
    public class EnterBLModeRequest : MessageRequest
    {

        public EnterBLModeRequest() : base(
            MessageType.REQ,
            MessageClass.FirmwareUpdate,
            FirmwareUpdateCommand.EnterBLMode)
        {
            // we rely on empty payload to send command only
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
