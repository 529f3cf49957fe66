/*
 * Datalog FormatMemory request. The constructor adds no payload bytes.
 */
namespace FENLAVIK.Comms.Messages.Datalog
{
    public class FormatMemoryRequest : MessageFrame
    {
        public FormatMemoryRequest()
            : base(MessageType.REQ, MessageClass.Datalog, (byte)Datalog.CommandIds.FormatMemory)
        {

        }
    }
}
