/*
 * Builds the Sys GetECUInfo request, which adds no payload bytes of its own; Accept routes it to
 * the matching visitor overload.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Sys
{
    public class GetECUInfoRequest : MessageRequest
    {
        public GetECUInfoRequest() : base(
            MessageType.REQ,
            MessageClass.Sys,
            SysCommand.GetECUInfo)
        {
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
