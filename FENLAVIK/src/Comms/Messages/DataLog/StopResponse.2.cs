/*
 * Parses the Stop reply, reading just the status from payload byte 0.
 */
namespace FENLAVIK.Comms.Messages.Datalog
{
    public class StopResponse : MessageFrame
    {
        public RspStatus status { get; protected set; }

        public StopResponse(byte[] payload)
            : base(MessageType.RSP, MessageClass.Datalog, (byte)Datalog.CommandIds.Stop, payload)
        {
            this.status = (RspStatus)payload[0];
        }
    }
}
