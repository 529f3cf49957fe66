/*
 * Builds a data-log request for the summary of all stored logs; it has no payload and dispatches
 * itself to a visitor.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.DataLog
{
    public class GetLogsSummaryRequest : MessageRequest
    {
        public GetLogsSummaryRequest() : 
            base(MessageType.REQ, MessageClass.DataLog, DataLogCommand.GetLogsSummary)
        {
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
