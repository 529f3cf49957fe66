/*
 * Builds a request for a single fault occurrence, chosen by its ordinal.
 */
using System;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
namespace FENLAVIK.Comms.Messages.Faults
{
    public class FaultsGetOccurrenceRequest : MessageRequest
    {
        public ushort Ordinal
        {
            get;
            private set;
        }

        public FaultsGetOccurrenceRequest(ushort ordinal) : base(
           MessageType.REQ,
           MessageClass.Faults,
           FaultsCommand.GetOccurrence)
        {
            Ordinal = ordinal;
            // The payload is only the two ordinal bytes from BitConverter, so ordinal 5 on a
            // little-endian host is sent as 05 00.
            Payload.AddRange(BitConverter.GetBytes(ordinal));
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
