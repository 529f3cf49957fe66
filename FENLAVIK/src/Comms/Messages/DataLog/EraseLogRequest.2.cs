/*
 * Datalog request to erase a log. Its payload is the single log index byte.
 */
namespace FENLAVIK.Comms.Messages.Datalog
{
    public class EraseLogRequest : MessageFrame
    {
        public EraseLogRequest(byte LogIdx) : 
            base(MessageType.REQ, MessageClass.Datalog, (byte)Datalog.CommandIds.EraseLog)
        {
            Payload.Add(LogIdx);
        }
    }
}
