/*
 * Decodes the summary of stored logs: a log count followed by one fixed-size LogInfo record per
 * log.
 */
using System;
using System.Collections.Generic;

using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.DataLog
{
    public class GetLogsSummaryResponse : MessageResponse
    {
        public UInt16 NumLogs { get; protected set; }

        public List<LogInfo> LogsSummaries { get; protected set; }

        public GetLogsSummaryResponse(byte[] payload) :
            base(MessageType.RSP, MessageClass.DataLog, DataLogCommand.GetLogsSummary, payload)
        {
            // The count sits at bytes 1-2; bytes 3 through 10 are not read.
            NumLogs = BitConverter.ToUInt16(payload, 1);
            LogsSummaries = new List<LogInfo>(NumLogs);
            for (var logIdx = 0; logIdx < NumLogs; ++logIdx)
            {
                // Records start at offset 11 and lie 17 bytes apart, so log 2 begins at 11 + 2 ×
                // 17 = 45.
                var info = new LogInfo(payload, 11 + logIdx * LogInfo.SERIALIZED_SIZE);
                LogsSummaries.Add(info);
            }
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
