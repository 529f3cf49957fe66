using System;

namespace FENLAVIK.Models.Data.CustomCan
{
    /// <summary>
    /// Bit spans in an 8-byte CAN frame. Bit n is bit n % 8 of byte n / 8. Intel (little-endian)
    /// spans start at their least significant bit and count upward; Motorola (big-endian) spans
    /// start at their most significant bit, DBC style, run down to bit 0 of the byte and go on at
    /// bit 7 of the next byte.
    /// </summary>
    public static class CanBits
    {
        public const int FrameBits = 64;

        /// <summary>
        /// True when the span is 1 to 64 bits long and stays inside the frame in the given order.
        /// </summary>
        public static bool SpanValid(int startBit, int bitLength, bool bigEndian)
        {
            if (startBit < 0 || startBit >= FrameBits || bitLength < 1 || bitLength > FrameBits)
                return false;
            if (!bigEndian)
                return startBit + bitLength <= FrameBits;
            // Motorola: the start byte from the start bit down to bit 0, then every later byte.
            return bitLength <= startBit % 8 + 1 + 8 * (7 - startBit / 8);
        }

        /// <summary>
        /// Reads the span as an unsigned value; an invalid span reads as 0.
        /// </summary>
        public static ulong Extract(byte[] frame, int startBit, int bitLength, bool bigEndian)
        {
            if (!SpanValid(startBit, bitLength, bigEndian))
                return 0UL;

            ulong value = 0UL;
            int pos = startBit;
            for (int i = 0; i < bitLength; i++)
            {
                ulong bit = (ulong)((frame[pos / 8] >> (pos % 8)) & 1);
                // Motorola walks from the most significant bit, Intel from the least.
                if (bigEndian)
                    value = (value << 1) | bit;
                else
                    value |= bit << i;
                pos = NextBit(pos, bigEndian);
            }
            return value;
        }

        /// <summary>
        /// Writes the low bitLength bits of value into the span, leaving other bits unchanged; an
        /// invalid span writes nothing.
        /// </summary>
        public static void Pack(byte[] frame, int startBit, int bitLength, bool bigEndian, ulong value)
        {
            if (!SpanValid(startBit, bitLength, bigEndian))
                return;

            int pos = startBit;
            for (int i = 0; i < bitLength; i++)
            {
                int shift = bigEndian ? bitLength - 1 - i : i;
                byte mask = (byte)(1 << (pos % 8));
                if (((value >> shift) & 1UL) != 0)
                    frame[pos / 8] |= mask;
                else
                    frame[pos / 8] &= (byte)~mask;
                pos = NextBit(pos, bigEndian);
            }
        }

        /// <summary>
        /// Two's complement value of a bitLength-bit field, e.g. 0xF in 4 bits is -1.
        /// </summary>
        public static long SignExtend(ulong raw, int bitLength)
        {
            if (bitLength < 1 || bitLength >= 64)
                return (long)raw;
            int shift = 64 - bitLength;
            return (long)(raw << shift) >> shift;
        }

        /// <summary>
        /// The low 32 bits read as an IEEE-754 single.
        /// </summary>
        public static float ToFloat32(ulong raw)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes((uint)raw), 0);
        }

        /// <summary>
        /// The bit after pos in the span: Motorola goes from bit 0 of a byte to bit 7 of the next.
        /// </summary>
        static int NextBit(int pos, bool bigEndian)
        {
            if (!bigEndian)
                return pos + 1;
            return (pos & 7) == 0 ? pos + 15 : pos - 1;
        }
    }
}
