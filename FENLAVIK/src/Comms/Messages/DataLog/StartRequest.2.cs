/*
 * Datalog Start request. The constructor adds no payload bytes.
 */
namespace FENLAVIK.Comms.Messages.Datalog
{
    public class StartRequest : MessageFrame
    {
        public StartRequest() : base(MessageType.REQ, MessageClass.Datalog, (byte)Datalog.CommandIds.Start)
        {

        }
    }
}
