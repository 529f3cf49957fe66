/*
 * Turns a data-log response into its message object. The byte at index is read as a data-log
 * command and picks one of ten response types, and every byte after it becomes that response's
 * payload. A command that matches none of the branches leaves the result null, and the parent
 * factory passes that null back to its caller.
 */
using FENLAVIK.Comms.Messages.DataLog;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Util.Log;
using System.Linq;
namespace FENLAVIK.Comms.Messages.Factory.Class
{
    class DatalogResponseFactory : IMessageFactory
    {
        #region IMessageFactory

        public MessageFrame createMessage(byte[] bytes, int index)
        {
            MessageFrame messageFrame = null;
            // The payload is every byte after the command byte, copied into a new array. If the
            // command is the last byte, Skip yields nothing and the payload is empty, not null.
            var myPayload = bytes.Skip(index + 1).ToArray();
            // The enum cast does not check the value, so a byte with no named command still casts
            // and simply matches no branch below.
            var myCommand = (DataLogCommand)bytes[index];

            if (DataLogCommand.EraseLog == myCommand) {
                messageFrame = new EraseLogResponse(myPayload);
            } else if (DataLogCommand.FormatMemory == myCommand) {
                messageFrame = new FormatMemoryResponse(myPayload);
            } else if (DataLogCommand.GetConfig == myCommand) {
                messageFrame = new GetConfigResponse(myPayload);
            } else if (DataLogCommand.GetLogDetail == myCommand) {
                messageFrame = new GetLogDetailResponse(myPayload);
            } else if (DataLogCommand.GetLogRegion == myCommand) {
                messageFrame = new GetLogRegionResponse(myPayload);
            } else if (DataLogCommand.GetLogsSummary == myCommand) {
                messageFrame = new GetLogsSummaryResponse(myPayload);
            } else if (DataLogCommand.IsSupported == myCommand) {
                messageFrame = new IsSupportedResponse(myPayload);
            } else if (DataLogCommand.SetConfig == myCommand) {
                messageFrame = new SetConfigResponse(myPayload);
            } else if (DataLogCommand.Start == myCommand) {
                messageFrame = new StartResponse(myPayload);
            } else if (DataLogCommand.Stop == myCommand) {
                messageFrame = new StopResponse(myPayload);
            }

            // en caso de no encontrar una factoria , se devuelve nulo
            return messageFrame;
        }

        #endregion
    }
}
