/*
 * Builds a data-log configuration request from a frequency, a switch state and the channel ids to
 * log, keeping them as properties and packing them into the payload.
 */
using System;
using System.Collections.Generic;

using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.DataLog
{
    public class SetConfigRequest : MessageRequest
    {
        public UInt16 Frequency { get; private set; }
        public Boolean SwitchActiveState { get; private set; }
        public List<UInt16> LoggedIds { get; private set; }

        public SetConfigRequest(UInt16 frequency, Boolean switchActiveState, List<UInt16> loggedIds) :
            base(MessageType.REQ, MessageClass.DataLog, DataLogCommand.SetConfig)
        {
            Frequency = frequency;
            SwitchActiveState = switchActiveState;
            // This is a copy, so later changes to the caller's list do not alter LoggedIds; the
            // payload below is read from the caller's list as it stands now.
            LoggedIds = new List<UInt16>(loggedIds);

            // The layout matches what GetConfigResponse reads after its byte 0: frequency 2 bytes,
            // id count 2, switch flag 1, then 2 bytes per id. Example: three ids give 2 + 2 + 1 +
            // 6 = 11 bytes.
            var bytes = new List<Byte>();
            bytes.AddRange(BitConverter.GetBytes(frequency));
            // The cast keeps only the low 16 bits of the count.
            bytes.AddRange(BitConverter.GetBytes((UInt16)loggedIds.Count));
            bytes.Add(Convert.ToByte(switchActiveState));
            foreach(var loggedId in loggedIds)
            {
                bytes.AddRange(BitConverter.GetBytes(loggedId));
            }

            Payload.AddRange(bytes);
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
