/*
 * Turns a received TriggerLogger response into its message object: the byte at index is the
 * command, every byte after it is the payload, and the command picks which response constructor
 * parses that payload.
 */
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using System.Linq;
using FENLAVIK.Comms.Messages.TriggerLogger;

namespace FENLAVIK.Comms.Messages.Factory.Class
{
    class TriggerLoggerResponseFactory : IMessageFactory
    {
        public MessageFrame createMessage(byte[] bytes, int index)
        {
            MessageFrame messageFrame = null;
            byte[] payload = bytes.Skip(index + 1).ToArray();

            TriggerLoggerCommand command = bytes[index];

            if (command == TriggerLoggerCommand.IsSupported)
            {
                messageFrame = new IsSupportedResponse(payload);
            }
            else if (command == TriggerLoggerCommand.Report)
            {
                messageFrame = new ReportResponse(payload);
            }
            else if (command == TriggerLoggerCommand.SetState)
            {
                messageFrame = new SetStateResponse(payload);
            }

            // Null when the command byte matches none of the three commands tested above.
            return messageFrame;
        }
    }
}
