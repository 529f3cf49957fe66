/*
 * Decodes the data-log capability reply into the highest supported logging frequency and channel
 * count.
 */
using System;

using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.DataLog
{
    public class IsSupportedResponse : MessageResponse
    {
        public UInt16 MaxFrequency { get; private set; }
        public UInt16 MaxNumChans { get; private set; }

        public IsSupportedResponse(byte[] payload) :
            base(MessageType.RSP, MessageClass.DataLog, DataLogCommand.IsSupported, payload)
        {
            // Both are two-byte values after byte 0, at offsets 1-2 and 3-4, so the payload needs
            // at least five bytes.
            MaxFrequency = BitConverter.ToUInt16(payload, 1);
            MaxNumChans = BitConverter.ToUInt16(payload, 3);
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
