/*
 * Parses one fixed-size log summary record from a byte array at a given offset; the summary and
 * detail responses both build it this way.
 */
using System;

namespace FENLAVIK.Comms.Messages.DataLog
{
    public struct LogInfo
    {
        /// <summary>
        /// 1 id + 1 day + 1 month + 2 year + 1 hour + 1 minute + 4 duration + 4 entry count + 2
        /// channel count = 17 bytes.
        /// </summary>
        public const Int32 SERIALIZED_SIZE = 17;

        public Byte Id { get; private set; }
        public DateTime Timestamp { get; private set; }
        public Single DurationSeconds { get; private set; }
        public UInt32 NumEntries { get; private set; }
        public UInt16 NumOfChannels { get; private set; }

        public LogInfo(Byte[] serialized, Int32 off) : this()
        {
            Id = serialized[off]; off += 1;
            var day = serialized[off]; off += 1;
            var mon = serialized[off]; off += 1;
            var yr = BitConverter.ToUInt16(serialized, off); off += 2;
            var hh = serialized[off]; off += 1;
            var mm = serialized[off]; off += 1;
            DurationSeconds = BitConverter.ToSingle(serialized, off); off += 4;
            NumEntries = BitConverter.ToUInt32(serialized, off); off += 4;
            NumOfChannels = BitConverter.ToUInt16(serialized, off);
            // Seconds are always 0. Out-of-range fields, such as month 0, make the DateTime
            // constructor throw ArgumentOutOfRangeException.
            Timestamp = new DateTime(yr, mon, day, hh, mm, 0);
        }
    }
}
