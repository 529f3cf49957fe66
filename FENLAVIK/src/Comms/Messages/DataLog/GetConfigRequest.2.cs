/*
 * Datalog GetConfig request. The constructor adds no payload bytes.
 */
namespace FENLAVIK.Comms.Messages.Datalog
{
    public class GetConfigRequest : MessageFrame
    {
        public GetConfigRequest() : base(MessageType.REQ, MessageClass.Datalog, (byte)Datalog.CommandIds.GetConfig)
        {

        }
    }
}
