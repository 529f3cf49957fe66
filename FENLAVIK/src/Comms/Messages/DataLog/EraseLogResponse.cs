/*
 * Decodes the data-log erase response, taking the log id from payload byte 1 after handing the
 * whole payload to the base.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.DataLog
{
    public class EraseLogResponse : MessageResponse
    {
        public byte LogId { get; protected set; }

        public EraseLogResponse(byte[] payload) :
            base(MessageType.RSP, MessageClass.DataLog, DataLogCommand.EraseLog, payload)
        {
            // Byte 0 is not read here; a payload shorter than two bytes throws
            // IndexOutOfRangeException.
            LogId = payload[1];
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
