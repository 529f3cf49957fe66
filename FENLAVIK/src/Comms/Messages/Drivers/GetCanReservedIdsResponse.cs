/*
 * Decodes the drivers reply that lists reserved CAN ids, each with three stream flags, into a
 * read-only list.
 */
using System.Collections.Generic;

using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using System;

namespace FENLAVIK.Comms.Messages.Drivers
{
    public class GetCanReservedIdsResponse : MessageResponse
    {
        public IReadOnlyList<ReservedCanId> ReservedIds { get; private set; }

        public GetCanReservedIdsResponse(byte[] payload)
            : base(MessageType.RSP, MessageClass.Drivers, DriversCommand.GetCanReservedIds, payload)
        {
            var list = new List<ReservedCanId>();

            // A payload shorter than two bytes leaves the list empty instead of throwing.
            if (payload.Length >= 2)
            {
                var count = payload[1];
                var index = 2;

                // Each record is five bytes, a four-byte id followed by a flag byte, and the loop
                // stops early once a full record no longer fits. Example: count 3 with a 12-byte
                // payload reads records at 2 and 7, while the third would need bytes 12 to 16, so
                // only two are kept.
                for (var n = 0; n < count && index + 5 <= payload.Length; n++)
                {
                    var flags = payload[index + 4];

                    // Bit 0 marks receive, bit 1 transmit and bit 2 secondary stream; any other
                    // bits are ignored.
                    list.Add(new ReservedCanId
                    {
                        MessageId = BitConverter.ToUInt32(payload, index),
                        StreamReceives = (flags & 0x01) != 0,
                        StreamTransmits = (flags & 0x02) != 0,
                        SecondaryStream = (flags & 0x04) != 0
                    });

                    index += 5;
                }
            }

            ReservedIds = list;
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
