/*
 * Builds the request for a fault-log frame layout: the start index and the capped count go into
 * the payload as two ushorts, in that order, for the base request to carry.
 */
using System;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
namespace FENLAVIK.Comms.Messages.Faults
{
    public class FaultsGetFrameLayoutRequest : MessageRequest
    {
        public const ushort MAX_COUNT = 200;

        public ushort Start
        {
            get;
            private set;
        }

        public ushort Count
        {
            get;
            private set;
        }

        /// <summary>
        /// Count is capped at MAX_COUNT, so asking for 500 sends 200. Payload is a 2-byte start
        /// then a 2-byte count.
        /// </summary>
        public FaultsGetFrameLayoutRequest(ushort start, ushort count) : base(
           MessageType.REQ,
           MessageClass.Faults,
           FaultsCommand.GetFrameLayout)
        {
            Start = start;
            // The property holds the capped value, so callers read what is actually sent.
            Count = Math.Min(count, MAX_COUNT);
            // BitConverter writes host byte order, so on a little-endian host start 1 becomes 01
            // 00.
            Payload.AddRange(BitConverter.GetBytes(Start));
            Payload.AddRange(BitConverter.GetBytes(Count));
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
