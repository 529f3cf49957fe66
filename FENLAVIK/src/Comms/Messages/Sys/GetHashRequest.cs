/*
 * Builds the system-class hash request, whose payload is a single byte holding the numeric value
 * of the chosen mode.
 */
using System.Collections.Generic;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Sys
{
    public class GetHashRequest : MessageRequest
    {
        public GetHashRequest(HashReqMode mode) :
                                     base(MessageType.REQ, MessageClass.Sys, SysCommand.GetHash)
        {
            List<byte> payLoad = new List<byte>();
            // Convert.ToByte throws OverflowException if the mode's underlying value falls outside
            // 0 to 255.
            payLoad.Add(System.Convert.ToByte(mode));
            Payload.AddRange(payLoad.ToArray());
        }

        public GetHashRequest(byte[] payload) : base(MessageType.REQ, MessageClass.Sys, SysCommand.GetHash)
        { }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
