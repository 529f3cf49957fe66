/*
 * Builds the Reporting SetState request that turns reporting on or off, either from a flag or from
 * a raw payload.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.Comms.Messages.Reporting
{
    public class SetStateRequest : MessageRequest
    {
        public bool Enabled
        {
            get;
            private set;
        }

        public SetStateRequest(bool enabled) : base(
            Enumerations.Type.MessageType.REQ,
            Enumerations.Class.MessageClass.Reporting,
            Enumerations.Commands.ReportingCommand.SetState)
        {
            Enabled = enabled;
            // Convert.ToByte maps true to 1 and false to 0, giving a one-byte payload.
            Payload.Add(Convert.ToByte(enabled));
        }

        public SetStateRequest(byte[] payload) : base(
            Enumerations.Type.MessageType.REQ,
            Enumerations.Class.MessageClass.Reporting,
            Enumerations.Commands.ReportingCommand.SetState)
        {
            // Any nonzero first byte reads as enabled, and the whole given payload is then copied
            // unchanged into Payload.
            Enabled = Convert.ToBoolean(payload[0]);
            Payload.AddRange(payload);
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
