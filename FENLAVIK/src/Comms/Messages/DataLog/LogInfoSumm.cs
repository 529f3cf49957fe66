/*
 * Decodes one 11-byte log summary record at a given offset. The fields are an index byte, a 32-bit
 * float duration, a 16-bit channel count and a 32-bit entry count. Here the channel count comes
 * before the entry count, the reverse of the log-detail reply.
 */
using System;

namespace FENLAVIK.Comms.Messages.Datalog
{
    public struct LogInfoSumm
    {
        public const int SERIALIZED_SIZE = 11;

        public byte Idx { get; private set; }
        public float DurationSeconds { get; private set; }
        public uint NumEntries { get; private set; }
        public ushort NumOfChannels { get; private set; }

        public LogInfoSumm(byte[] serialized, int off)
            : this()
        {
            this.Idx = serialized[off];
            off++;

            this.DurationSeconds = BitConverter.ToSingle(serialized, off);
            off += 4;

            this.NumOfChannels = BitConverter.ToUInt16(serialized, off);
            off += 2;

            this.NumEntries = BitConverter.ToUInt32(serialized, off);
        }
    }
}
