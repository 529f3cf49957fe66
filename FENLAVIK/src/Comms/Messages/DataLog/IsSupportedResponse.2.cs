/*
 * Parses the IsSupported reply. Only the status in payload byte 0 is read; any later bytes are
 * ignored.
 */
namespace FENLAVIK.Comms.Messages.Datalog
{
    public class IsSupportedResponse : MessageFrame
    {
        public RspStatus status { get; protected set; }

        public IsSupportedResponse(byte[] payload)
            : base(MessageType.RSP, MessageClass.Datalog, (byte)Datalog.CommandIds.IsSupported, payload)
        {
            this.status = (RspStatus)payload[0];
        }
    }
}
