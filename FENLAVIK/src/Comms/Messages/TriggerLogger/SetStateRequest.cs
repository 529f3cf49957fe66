/*
 * Builds the two-byte request that sets the trigger logger's state: an enabled flag, then a
 * channel bitmask that is either built from channel ids or given directly.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using System;
using System.Collections.Generic;

namespace FENLAVIK.Comms.Messages.TriggerLogger
{
    public class SetStateRequest : MessageRequest
    {
        public SetStateRequest(bool enabled, List<TriggerLoggerChannelId> chanelsIds) :
            base(MessageType.REQ, MessageClass.TriggerLogger, TriggerLoggerCommand.SetState)
        {
            List<byte> payload = new List<byte>();
            byte channelsBitmask = 0;

            payload.Add(Convert.ToByte(enabled));
            foreach (var chanelId in chanelsIds)
            {
                var bitIdx = (byte) chanelId;
                // Channel id n sets bit n, so ids 0 and 3 give 0x09. Duplicate ids change nothing,
                // and an id of 8 or more shifts past the byte and is lost in the cast.
                channelsBitmask |= (byte)(1 << bitIdx);
            }
            payload.Add(channelsBitmask);

            Payload.AddRange(payload);
        }

        public SetStateRequest(bool enabled, byte bitmask = 0)
            : base(MessageType.REQ, MessageClass.TriggerLogger, TriggerLoggerCommand.SetState)
        {
            List<byte> payload = new List<byte>();
            payload.Add(Convert.ToByte(enabled));
            payload.Add(bitmask);
            Payload.AddRange(payload);
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}
	}
}
