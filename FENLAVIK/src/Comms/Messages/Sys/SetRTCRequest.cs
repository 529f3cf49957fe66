/*
 * Packs a clock setting into a six-byte payload in this order: day, month, a two-byte year, hour
 * and minutes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Sys
{
    public class SetRTCRequest : MessageRequest
    {
        public SetRTCRequest(byte day, byte month, ushort year, byte hour, byte mins) : base(MessageType.REQ, MessageClass.Sys, SysCommand.SetRTC)
        {
            List<byte> payLoad = new List<byte>();

            payLoad.Add(day);
            payLoad.Add(month);
            // BitConverter writes the year in machine byte order, so on a little-endian host the
            // value 0x0102 goes out as 02 then 01.
            payLoad.AddRange(BitConverter.GetBytes(year));
            payLoad.Add(hour);
            payLoad.Add(mins);
            
            Payload.AddRange(payLoad.ToArray());
        }

        public SetRTCRequest(byte[] payload) : base(MessageType.REQ, MessageClass.Sys, SysCommand.SetRTC)
        { }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
