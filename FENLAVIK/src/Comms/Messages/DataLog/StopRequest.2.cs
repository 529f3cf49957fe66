/*
 * Datalog Stop request. The constructor adds no payload bytes.
 */
namespace FENLAVIK.Comms.Messages.Datalog
{
    public class StopRequest : MessageFrame
    {
        public StopRequest() : base(MessageType.REQ, MessageClass.Datalog, (byte)Datalog.CommandIds.Stop)
        {

        }
    }
}
