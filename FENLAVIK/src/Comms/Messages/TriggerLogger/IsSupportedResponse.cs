/*
 * Reads the supported trigger-logger channels from the bitmask byte at index 1, where a set bit n
 * means channel id n is available.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using System.Collections.Generic;

namespace FENLAVIK.Comms.Messages.TriggerLogger
{
    public class IsSupportedResponse : MessageResponse
    {
        public TriggerLoggerChannelId[] AvailableChannelIds { get; private set; }

		public IsSupportedResponse(byte[] payload) : base(MessageType.RSP, MessageClass.TriggerLogger, TriggerLoggerCommand.IsSupported, payload)
		{
			if (payload.Length > 1)
			{
				List<TriggerLoggerChannelId> enabledChannelIds = new List<TriggerLoggerChannelId>();
				byte channels = payload[1];

				// Bits are tested from the least significant upward, so 0x05 yields ids 0 and 2;
				// with no bitmask byte, the list defaults to Crank and CamA.
				for (byte i = 0; i < 8; i++)
				{
					if ((channels & 0x1) == 1)
						enabledChannelIds.Add((TriggerLoggerChannelId)i);

					channels = (byte)(channels >> 1);
				}

				AvailableChannelIds = enabledChannelIds.ToArray();
			}
			else
			{
				AvailableChannelIds = new TriggerLoggerChannelId[] { TriggerLoggerChannelId.Crank, TriggerLoggerChannelId.CamA };
			}
		}

		public override T Accept<T>(IMessageVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}
	}
}
