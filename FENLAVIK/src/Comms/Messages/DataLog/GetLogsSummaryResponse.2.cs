/*
 * Parses the logs-summary reply: status at byte 0, a 16-bit log count at byte 1, then fixed
 * 11-byte LogInfoSumm records starting at offset 11. Bytes 3 to 10 are not read.
 */
using System.Collections.Generic;

namespace FENLAVIK.Comms.Messages.Datalog
{
    public class GetLogsSummaryResponse : MessageFrame
    {
        public RspStatus status { get; protected set; }
        public ushort NumLogs { get; protected set; }
        public List<LogInfoSumm> LogsSummaries { get; protected set; }

        public GetLogsSummaryResponse(byte[] payload)
            : base(MessageType.RSP, MessageClass.Datalog, (byte)Datalog.CommandIds.GetLogsSummary, payload)
        {
            this.status = (RspStatus)payload[0];
            this.NumLogs = System.BitConverter.ToUInt16(payload, 1);

            // For example, 2 logs require at least 11 + 2*11 = 33 bytes, otherwise
            // ArgumentException is thrown.
            if (payload.Length < 11 + (NumLogs * LogInfoSumm.SERIALIZED_SIZE))
                throw new System.ArgumentException("Payload is shorter than the number of logs requires", nameof(payload));

            LogsSummaries = new List<LogInfoSumm>(NumLogs);
            for (int i = 0; i < NumLogs; i++)
            {
                // Record i begins at 11 + i*11. This stride matches LogInfoSumm.SERIALIZED_SIZE.
                LogInfoSumm entry = new LogInfoSumm(payload, (11 + (i * 11)));
                LogsSummaries.Add(entry);
            }
        }
    }
}
