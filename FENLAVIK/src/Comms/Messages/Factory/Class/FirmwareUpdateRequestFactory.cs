/*
 * Builds firmware-update request messages that arrive from the other side. Only the region data
 * and region info commands are recognised; any other command byte returns null.
 */
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.FirmwareUpdate;

using System.Linq;

namespace FENLAVIK.Comms.Messages.Factory.Class {
    /// <summary>
    /// It inherits the byte-keyed factory table but overrides createMessage, so that table is never
    /// filled or read.
    /// </summary>
    public class FirmwareUpdateRequestFactory : AbstractMessageFactory {
        public FirmwareUpdateRequestFactory() {
        }

        /// <summary>
        /// Reads the command at index and hands the rest of the buffer to the request constructor
        /// as its payload.
        /// </summary>
        public override MessageFrame createMessage(byte[] bytes, int index) {
            MessageFrame messageFrame = null;
            var myPayload = bytes.Skip(index + 1).ToArray();
            var myCommand = (FirmwareUpdateCommand)bytes[index];

            if (FirmwareUpdateCommand.RegionDataGet == myCommand) {
                messageFrame = new RegionDataGetRequest(myPayload);
            }
            else if (FirmwareUpdateCommand.RegionInfoGet == myCommand) {
                messageFrame = new RegionInfoGetRequest(myPayload);
            }

            return messageFrame;
        }
    }
}
