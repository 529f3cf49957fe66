/*
 * Decodes a page of fault summary entries: the 16-bit fields Start, Num and Total follow the
 * leading byte, and fixed-size FaultSummaryEntry records start at offset 7.
 */
using System;
using System.Collections.Generic;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Models.Data.Faults;

namespace FENLAVIK.Comms.Messages.Faults
{
    public class FaultsGetSummaryResponse : MessageResponse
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

        public List<FaultSummaryEntry> Entries
        {
            get;
            protected set;
        } = new List<FaultSummaryEntry>();

        public FaultsGetSummaryResponse(byte[] payload) : base(
           MessageType.RSP,
           MessageClass.Faults,
           FaultsCommand.GetSummary,
           payload)
        {
            // A failed status or a payload under seven bytes returns early, leaving the counters
            // zero and Entries empty.
            if (!Status.IsSuccessful() || payload.Length < 1 + 2 + 2 + 2)
            {
                return;
            }

            Start = BitConverter.ToUInt16(payload, 1);
            Num = BitConverter.ToUInt16(payload, 3);
            Total = BitConverter.ToUInt16(payload, 5);

            // Reads at most Num entries and stops as soon as a whole entry no longer fits, so a
            // truncated payload yields only complete entries. For example, Num 3 with room for two
            // entries gives two.
            for (int off = 7, i = 0; i < Num && off + FaultSummaryEntry.SERIALIZED_SIZE <= payload.Length; off += FaultSummaryEntry.SERIALIZED_SIZE, ++i)
            {
                Entries.Add(new FaultSummaryEntry(payload, off));
            }
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
