/*
 * Decodes one fault occurrence reply, in which Ordinal and Size sit at offsets 1 and 3 and the
 * record bytes follow from offset 5.
 */
using System;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Models.Data.Faults;

namespace FENLAVIK.Comms.Messages.Faults
{
    public class FaultsGetOccurrenceResponse : MessageResponse
    {
        public ushort Ordinal
        {
            get;
            protected set;
        }

        public ushort Size
        {
            get;
            protected set;
        }

        public FaultLogRecord Record
        {
            get;
            protected set;
        }

        public bool IsEndOfHistory
        {
            get
            {
                // An InvalidParam status is read as the end of the history rather than as a
                // general failure.
                return Status == Enumerations.Status.MessageStatus.InvalidParam;
            }
        }

        public FaultsGetOccurrenceResponse(byte[] payload) : base(
           MessageType.RSP,
           MessageClass.Faults,
           FaultsCommand.GetOccurrence,
           payload)
        {
            // Ordinal and Size are read whenever five bytes are present, even when the status is
            // not successful.
            if (payload.Length >= 1 + 2 + 2)
            {
                Ordinal = BitConverter.ToUInt16(payload, 1);
                Size = BitConverter.ToUInt16(payload, 3);
            }

            // A record is built only when the status is successful and a full header is both
            // claimed by Size and present in the payload; otherwise Record stays null.
            if (Status.IsSuccessful() && Size >= FaultLogRecord.HEADER_SIZE && payload.Length >= 1 + 2 + 2 + FaultLogRecord.HEADER_SIZE)
            {
                // The record length is Size clipped to the bytes actually present, so Size 40 with
                // a 30-byte payload gives a stride of 25.
                int stride = Math.Min(Size, payload.Length - 1 - 2 - 2);
                Record = new FaultLogRecord(Ordinal, payload, 1 + 2 + 2, stride);
            }
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
