/*
 * Parses a logging-configuration reply. The layout is a status byte, a 16-bit frequency at offset
 * 1, a 16-bit channel count at offset 3 and a switch flag at offset 5. One 16-bit channel id per
 * channel follows from offset 6. BitConverter decodes all of them in the machine's byte order.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.Comms.Messages.Datalog
{
    public class GetConfigResponse : MessageFrame
    {
        public RspStatus status { get; protected set; }
        public ushort Freq { get; protected set; }
        public ushort NumOfChans { get; protected set; }
        public bool SwitchActiveState { get; protected set; }
        public List<ushort> LoggedIds { get; protected set; }

        public GetConfigResponse(byte[] payload)
            : base(MessageType.RSP, MessageClass.Datalog, (byte)Datalog.CommandIds.GetConfig, payload)
        {
            this.status = (RspStatus)payload[0];
            this.Freq = System.BitConverter.ToUInt16(payload, 1);
            this.NumOfChans = System.BitConverter.ToUInt16(payload, 3);
            this.SwitchActiveState = Convert.ToBoolean(payload[5]);
            // The length is checked before the loop. For example, 3 channels need 6 + 3*2 = 12
            // bytes; anything shorter throws ArgumentException.
            if (payload.Length < 6 + (NumOfChans * 2))
                throw new ArgumentException("Payload is shorter than the number of channels requires", nameof(payload));
            LoggedIds = new List<ushort>();
            for (int i = 0; i < NumOfChans; i++)
            {
                ushort chanId = System.BitConverter.ToUInt16(payload, (6 + (i * 2)));
                LoggedIds.Add(chanId);
            }
        }
    }
}
