/*
 * Parses a FormatMemory reply. The only field read is the status in payload byte 0.
 */
namespace FENLAVIK.Comms.Messages.Datalog
{
    public class FormatMemoryResponse : MessageFrame
    {
        public RspStatus status { get; protected set; }

        public FormatMemoryResponse(byte[] payload)
            : base(MessageType.RSP, MessageClass.Datalog, (byte)Datalog.CommandIds.FormatMemory, payload)
        {
            this.status = (RspStatus)payload[0]; ;
        }
    }
}
