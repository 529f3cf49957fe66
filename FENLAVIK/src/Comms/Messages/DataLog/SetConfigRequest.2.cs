/*
 * Builds a logging-configuration request whose payload uses the same layout as the GetConfig reply
 * body. It holds a 16-bit frequency, a 16-bit channel count, one switch byte (0 or 1), then each
 * channel id as two bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FENLAVIK.Comms.Messages.Datalog
{
    public class SetConfigRequest : MessageFrame
    {
        public SetConfigRequest(ushort Freq, ushort NumOfChans, bool SwitchActiveState, List<ushort> LoggedIds) : base(MessageType.REQ, MessageClass.Datalog, (byte)Datalog.CommandIds.SetConfig)
        {
            List<byte> list = new List<byte>();
            list.AddRange(BitConverter.GetBytes(Freq));
            list.AddRange(BitConverter.GetBytes(NumOfChans));
            list.Add(Convert.ToByte(SwitchActiveState));
            // The count is written to the local list first, but a mismatch throws before anything
            // reaches Payload.
            if (NumOfChans != LoggedIds.Count)
            {
                throw new ArgumentException("Logged Ids has a number of elements that's different compared to NumOfChans");
            }
            foreach (var chanId in LoggedIds)
            {
                list.AddRange(BitConverter.GetBytes(chanId));
            }
            Payload.AddRange(list);
        }
    }
}
