/*
 * Decodes the logger state reply: the enabled flag at byte 1, the channel bitmask at byte 2 and a
 * four-byte frequency at bytes 3 to 6, so the payload needs at least seven bytes.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using System;
using System.Collections.Generic;

namespace FENLAVIK.Comms.Messages.TriggerLogger
{
    public class SetStateResponse : MessageResponse
    {
        public bool Enabled { get; protected set; }
        public List<ushort> ChannelBitmask { get; protected set; }
        public UInt32 Freq { get; protected set; }

        public SetStateResponse(byte[] payload) : base(MessageType.RSP, MessageClass.TriggerLogger, TriggerLoggerCommand.SetState, payload)
        {
            Enabled = BitConverter.ToBoolean(payload, 1);
            ChannelBitmask = new List<ushort>();

            ushort channelsBitmask = payload[2];
            // Expands the mask into eight 0 or 1 entries indexed by bit, so 0x05 becomes
            // 1,0,1,0,0,0,0,0.
            for(int i = 0; i < 8; i++)
            {
                ChannelBitmask.Add((ushort)(channelsBitmask & 0x1));
                channelsBitmask >>= 1;
            }

            Freq = BitConverter.ToUInt32(payload, 3);
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
