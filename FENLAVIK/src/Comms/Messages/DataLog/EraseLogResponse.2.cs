/*
 * Parses an erase reply: payload byte 0 is the status and byte 1 the log index. At least two bytes
 * are required for the indexing to succeed.
 */
namespace FENLAVIK.Comms.Messages.Datalog
{
    public class EraseLogResponse : MessageFrame
    {
        public RspStatus status { get; protected set; }
        public byte LogIdx { get; protected set; }

        public EraseLogResponse(byte[] payload)
            : base(MessageType.RSP, MessageClass.Datalog, (byte)Datalog.CommandIds.EraseLog, payload)
        {
            this.status = (RspStatus)payload[0]; ;
            this.LogIdx = payload[1];
        }
    }
}
