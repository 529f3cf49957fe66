/*
 * Parses a log-detail reply by advancing a cursor through the fields. The order is status (1
 * byte), index (1), duration as a 32-bit float (4), entry count (4) and channel count (2). The
 * channel ids follow at two bytes each.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.Comms.Messages.Datalog
{
    public class GetLogDetailResponse : MessageFrame
    {
        public RspStatus status { get; protected set; }
        public byte Idx { get; protected set; }
        public float DurationSeconds { get; protected set; }
        public uint NumEntries { get; protected set; }
        public ushort NumOfChannels { get; protected set; }
        public List<ushort> ChanIds { get; protected set; }

        public GetLogDetailResponse(byte[] payload)
            : base(MessageType.RSP, MessageClass.Datalog, (byte)Datalog.CommandIds.GetLogDetail, payload)
        {
            int i = 0;

            status = (RspStatus)payload[i];
            i++;

            Idx = payload[i];
            i++;

            DurationSeconds = BitConverter.ToSingle(payload, i);
            i += 4;

            NumEntries = BitConverter.ToUInt32(payload, i);
            i += 4;

            NumOfChannels = BitConverter.ToUInt16(payload, i);
            i += 2;

            // At this point the cursor sits at 12. With 4 channels, at least 8 more bytes must
            // remain, otherwise ArgumentException is thrown.
            if (payload.Length - i < NumOfChannels * 2)
                throw new ArgumentException("Payload is shorter than the number of channels requires", nameof(payload));

            ChanIds = new List<ushort>(NumOfChannels);
            for (int cc = 0; cc < NumOfChannels; cc++)
            {
                // Inserting at cc into a list that holds cc items appends, so ids keep their
                // payload order.
                ChanIds.Insert(cc, BitConverter.ToUInt16(payload, i));
                i += 2;
            }
        }
    }
}
