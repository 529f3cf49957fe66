/*
 * Decodes one log's details: a LogInfo summary followed by that log's channel ids.
 */
using System;
using System.Collections.Generic;

using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.DataLog
{
    public class GetLogDetailResponse : MessageResponse
    {
        public LogInfo Summary { get; protected set; }
        public List<UInt16> ChanIds { get; protected set; }

        public GetLogDetailResponse(byte[] payload) :
            base(MessageType.RSP, MessageClass.DataLog, DataLogCommand.GetLogDetail, payload)
        {
            Summary = new LogInfo(payload, 1);
            // LogInfo starts at offset 1 and spans its 17 bytes (1 through 17), so the channel ids
            // begin at 18, two bytes each. With 4 channels they occupy bytes 18 to 25.
            var off = 18;
            ChanIds = new List<UInt16>(Summary.NumOfChannels);
            for (int chan = 0; chan < Summary.NumOfChannels; chan++, off += 2)
            {
                // Inserting at chan is the same as appending, since chan always equals the list's
                // current count.
                ChanIds.Insert(chan, BitConverter.ToUInt16(payload, off));
            }
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
