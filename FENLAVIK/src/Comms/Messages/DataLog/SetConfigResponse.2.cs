/*
 * Parses the SetConfig reply. Only the status byte at offset 0 is read.
 */
namespace FENLAVIK.Comms.Messages.Datalog
{
    public class SetConfigResponse : MessageFrame
    {
        public RspStatus status { get; protected set; }

        public SetConfigResponse(byte[] payload)
            : base(MessageType.RSP, MessageClass.Datalog, (byte)Datalog.CommandIds.SetConfig, payload)
        {
            this.status = (RspStatus)payload[0];
        }
    }
}
