/*
 * Datalog IsSupported request. The constructor adds no payload bytes.
 */
namespace FENLAVIK.Comms.Messages.Datalog
{
    public class IsSupportedRequest : MessageFrame
    {
        public IsSupportedRequest() : base(MessageType.REQ, MessageClass.Datalog, (byte)Datalog.CommandIds.IsSupported)
        {

        }
    }
}
