/*
 * Builds driver response messages. The command byte at index picks one of four response types, and
 * the bytes after it become the payload; any other command gives null.
 */
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Comms.Messages.Enumerations.Commands;

using System.Linq;

namespace FENLAVIK.Comms.Messages.Factory.Class {
    class DriversResponseFactory : IMessageFactory {

        #region IMessageFactory

        public MessageFrame createMessage(byte[] bytes, int index) {
            MessageFrame messageFrame = null;
            // For example, with index 4 in a 9-byte buffer, the command is bytes[4] and the
            // payload is bytes 5 to 8, four bytes in all.
            var myPayload = bytes.Skip(index + 1).ToArray();
            var myCommand = (DriversCommand)bytes[index];

            if (DriversCommand.GetDriver == myCommand) {

                messageFrame = new GetDriverResponse(myPayload);

            } else if (DriversCommand.SetDriver == myCommand) {

                messageFrame = new SetDriverResponse(myPayload);

            } else if (DriversCommand.StoreInNVM == myCommand) {

                messageFrame = new StoreDriverResponse(myPayload);

            } else if (DriversCommand.GetCanReservedIds == myCommand) {

                messageFrame = new GetCanReservedIdsResponse(myPayload);

            }

            return messageFrame;
        }

        #endregion
    }
}
