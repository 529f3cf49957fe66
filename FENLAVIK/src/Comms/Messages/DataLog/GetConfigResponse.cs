/*
 * Decodes the data-log configuration response into a frequency, a channel count, a switch state
 * and the list of logged channel ids.
 */
using System;
using System.Collections.Generic;

using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.DataLog
{
    public class GetConfigResponse : MessageResponse
    {
        public UInt16 Freq { get; protected set; }
        public UInt16 NumOfChans { get; protected set; }
        public Boolean SwitchActiveState { get; protected set; }
        public List<UInt16> LoggedIds { get; protected set; }

        public GetConfigResponse(byte[] payload) :
            base(MessageType.RSP, MessageClass.DataLog, DataLogCommand.GetConfig, payload)
        {
            // Fields follow byte 0 in the order SetConfigRequest writes them: frequency at 1-2,
            // count at 3-4, switch flag at 5, then two bytes per id from offset 6. Example: with
            // NumOfChans 3, ids are read at 6, 8 and 10, so the payload needs at least 12 bytes or
            // BitConverter throws.
            Freq = BitConverter.ToUInt16(payload, 1);
            NumOfChans = BitConverter.ToUInt16(payload, 3);
            // Any nonzero byte gives true.
            SwitchActiveState = Convert.ToBoolean(payload[5]);
            LoggedIds = new List<UInt16>();
            for(Int32 i = 0; i < NumOfChans; ++i)
            {
                LoggedIds.Add(BitConverter.ToUInt16(payload, 6 + i * 2));
            }
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
