/*
 * Decodes the fault frame-layout reply. After the leading byte come three 16-bit fields, Start,
 * Num and Total, and then Num three-byte entries, each handed to FaultFrameLayoutEntry at its
 * offset. A failed status or a payload under seven bytes leaves every field zero and Entries
 * empty.
 */
using System;
using System.Collections.Generic;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Models.Data.Faults;

namespace FENLAVIK.Comms.Messages.Faults
{
    public class FaultsGetFrameLayoutResponse : MessageResponse
    {
        public ushort Start
        {
            get;
            protected set;
        }

        public ushort Num
        {
            get;
            protected set;
        }

        public ushort Total
        {
            get;
            protected set;
        }

        public List<FaultFrameLayoutEntry> Entries
        {
            get;
            protected set;
        } = new List<FaultFrameLayoutEntry>();

        public FaultsGetFrameLayoutResponse(byte[] payload) : base(
           MessageType.RSP,
           MessageClass.Faults,
           FaultsCommand.GetFrameLayout,
           payload)
        {
            if (!Status.IsSuccessful() || payload.Length < 1 + 2 + 2 + 2)
            {
                return;
            }

            Start = BitConverter.ToUInt16(payload, 1);
            Num = BitConverter.ToUInt16(payload, 3);
            Total = BitConverter.ToUInt16(payload, 5);

            // The loop stops after Num entries or when the next three bytes would run past the
            // payload. For example, Num 4 with a 16-byte payload reads entries at offsets 7, 10
            // and 13 (13+3=16 still fits) and then stops.
            for (int off = 7, i = 0; i < Num && off + 3 <= payload.Length; off += 3, ++i)
            {
                Entries.Add(new FaultFrameLayoutEntry(payload, off));
            }
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
