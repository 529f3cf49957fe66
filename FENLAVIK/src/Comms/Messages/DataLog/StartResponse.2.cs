/*
 * Parses the Start reply, reading just the status from payload byte 0.
 */
namespace FENLAVIK.Comms.Messages.Datalog
{
    public class StartResponse : MessageFrame
    {
        public RspStatus status { get; protected set; }

        public StartResponse(byte[] payload)
            : base(MessageType.RSP, MessageClass.Datalog, (byte)Datalog.CommandIds.Start, payload)
        {
            this.status = (RspStatus)payload[0];
        }
    }
}
