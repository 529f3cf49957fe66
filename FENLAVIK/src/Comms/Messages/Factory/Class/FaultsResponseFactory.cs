/*
 * Builds fault response messages. The byte at index is read as a faults command and picks one of
 * six response constructors, each given the bytes after the command as its payload. A command
 * outside those six returns null, so the caller cannot tell an unknown command from a class that
 * builds nothing.
 */
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Faults;

using System.Linq;

namespace FENLAVIK.Comms.Messages.Factory.Class {
    class FaultsResponseFactory : IMessageFactory {
        #region IMessageFactory

        public MessageFrame createMessage(byte[] bytes, int index) {
            MessageFrame messageFrame = null;
            // Everything past the command byte is treated as payload; trailing bytes are not
            // trimmed here, so any length checks fall to the response constructors.
            var myPayload = bytes.Skip(index + 1).ToArray();
            var myCommand = (FaultsCommand)bytes[index];


            // Clear and EraseLog lead to response types that read the frame status: busy for Clear
            // and engine-running refusal for EraseLog.
            if (FaultsCommand.GetInfo == myCommand) {
                messageFrame = new FaultsGetInfoResponse(myPayload);
            }
            else if (FaultsCommand.GetFrameLayout == myCommand) {
                messageFrame = new FaultsGetFrameLayoutResponse(myPayload);
            }
            else if (FaultsCommand.GetSummary == myCommand) {
                messageFrame = new FaultsGetSummaryResponse(myPayload);
            }
            else if (FaultsCommand.GetOccurrence == myCommand) {
                messageFrame = new FaultsGetOccurrenceResponse(myPayload);
            }
            else if (FaultsCommand.Clear == myCommand) {
                messageFrame = new FaultsClearResponse(myPayload);
            }
            else if (FaultsCommand.EraseLog == myCommand) {
                messageFrame = new FaultsEraseLogResponse(myPayload);
            }

            return messageFrame;
        }

        #endregion
    }
}
