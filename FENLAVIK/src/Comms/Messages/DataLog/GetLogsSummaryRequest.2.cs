/*
 * Datalog GetLogsSummary request. The constructor adds no payload bytes.
 */
namespace FENLAVIK.Comms.Messages.Datalog
{
    public class GetLogsSummaryRequest : MessageFrame
    {
        public GetLogsSummaryRequest() : base(MessageType.REQ, MessageClass.Datalog, (byte)Datalog.CommandIds.GetLogsSummary)
        {
            
        }
    }
}
