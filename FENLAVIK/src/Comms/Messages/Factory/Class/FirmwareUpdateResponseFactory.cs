/*
 * Builds firmware-update response messages. The command byte at index picks one of four response
 * types: region data, region info, start of an update or a status report. The bytes after it are
 * the payload, and an unknown command gives null.
 */
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.FirmwareUpdate;

using System.Linq;

namespace FENLAVIK.Comms.Messages.Factory.Class {
    class FirmwareUpdateResponseFactory : IMessageFactory {

        #region IMessageFactory

        public MessageFrame createMessage(byte[] bytes, int index) {
            MessageFrame messageFrame = null;
            var myPayload = bytes.Skip(index + 1).ToArray();
            // The same command values are decoded by the request factory for this class; which
            // factory runs depends on the message type byte checked earlier in the chain.
            var myCommand = (FirmwareUpdateCommand)bytes[index];

            if (FirmwareUpdateCommand.RegionDataGet == myCommand) {
                messageFrame = new RegionDataGetResponse(myPayload);
            }
            else if (FirmwareUpdateCommand.RegionInfoGet == myCommand) {
                messageFrame = new RegionInfoGetResponse(myPayload);
            }
            else if (FirmwareUpdateCommand.StartFirmwareUpdate == myCommand) {
                messageFrame = new StartFWUpdateResponse(myPayload);
            }

            else if (FirmwareUpdateCommand.StatusReport == myCommand) {
                messageFrame = new StatusReportResponse(myPayload);
            }

            return messageFrame;
        }

        #endregion
    }
}
