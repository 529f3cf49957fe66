/*
 * Builds table response messages. The byte at index is read as a tables command and matched
 * against seven values, each tied to one response type. The bytes after it become the payload, and
 * any other value returns null.
 */
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Tables;

using System.Linq;

namespace FENLAVIK.Comms.Messages.Factory.Class {
    class TablesResponseFactory : IMessageFactory {

        #region IMessageFactory

        public MessageFrame createMessage(byte[] bytes, int index) {
            MessageFrame messageFrame = null;
            // If index is the last position in the buffer, the payload is an empty array; if index
            // is past the end, the read on the next line throws.
            var myPayload = bytes.Skip(index + 1).ToArray();
            var myCommand = (TablesCommand)bytes[index];

            if (TablesCommand.DisableTable == myCommand) {
                messageFrame = new DisableTableResponse(myPayload);
            } else if (TablesCommand.EnableTable == myCommand) {
                messageFrame = new EnableTableResponse(myPayload);
            } else if (TablesCommand.GetTable == myCommand) {
                messageFrame = new GetTableResponse(myPayload);
            } else if (TablesCommand.SetDataAtOffsets == myCommand) {
                // The SetDataAtOffsets command is answered by SetTableDataResponse, so the command
                // and class names differ here.
                messageFrame = new SetTableDataResponse(myPayload);
            } else if (TablesCommand.SetTableReporting == myCommand) {
                messageFrame = new SetTableReportingResponse(myPayload);
            } else if (TablesCommand.SetTable == myCommand) {
                // The StoreInNVM value is read from TablesCommand, not from the drivers enum with
                // the same name, so both classes can reuse it.
                messageFrame = new SetTableResponse(myPayload);
            } else if (TablesCommand.StoreInNVM == myCommand) {
                messageFrame = new StoreTableResponse(myPayload);
            }

            return messageFrame;
        }

        #endregion
    }
}
