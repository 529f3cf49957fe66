/*
 * Loads a firmware image as a list of address regions, either by parsing an Intel HEX text file or
 * by reading back the binary region format that FWImageRegion.GetBytes writes. The HEX path turns
 * each data record into a region at the base address plus the record offset, updates the base from
 * extended address records, then merges regions that touch. GetBytes concatenates each region's
 * serialized form, so its output can be read again by the FileStream constructor.
 */
using FENLAVIK.Util.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FENLAVIK.Models.Firmware
{
    public class FWImage
    {
        private static ILogger Logger = LogRepository.Instance[LogHelper.Core];

        private const int MAX_HEXCHARS = 1024;

        public List<FWImageRegion> Regions { get; private set; }
        /// <summary>
        /// total size of all the regions
        /// </summary>
        public int Size { get; private set; }

        public int GetNumberOfRegions()
        {
            return Regions.Count();
        }

        /// <summary>
        /// convert a hex character string of either 4 or 8 characters into its 16 or 32 bit equivalent
        /// </summary>
        /// <param name="buffer">hex chars</param>
        /// <param name="len">number of hex chars (either 4 or 8)</param>
        /// <returns>converted unsigned int</returns>
        private ulong GetAddress(char[] buffer, int len)
        {
            // Parses hex from the start of buffer. Four characters are read big-endian, so "1A2B"
            // gives 0x1A2B. Eight characters are read with the first byte lowest, so "01020304"
            // gives 0x04030201. Any other length gives 0.
            ulong v;
            byte[] bHex = new byte[len];

            for (int i = 0; i < (len / 2); i++)
            {
                bHex[i] = Convert.ToByte(new string(buffer).Substring(i * 2, 2), 16);
            }

            if ((len / 2) == 2)
            {
                v = (ulong)((bHex[0] << 8) | (bHex[1]));
            }
            else if ((len / 2) == 4)
            {
                v = (ulong)((bHex[3] << 24) | (bHex[2] << 16) | (bHex[1] << 8) | bHex[0]);
            }
            else
            {
                v = 0;
            }
            Array.Resize(ref buffer, MAX_HEXCHARS);

            return v;
        }

        public FWImage(string HexFilename)
        {
            int lineNumber = 0;
            using StreamReader srIn = new StreamReader(new FileStream(HexFilename, FileMode.Open, FileAccess.Read));

            this.Regions = new List<FWImageRegion>();

            // Holds the upper address bits from the latest extended address record; they are added
            // to every later data record's 16-bit offset. For example, an extended linear payload
            // of 0800 sets 0x08000000, so a data record at offset 0100 lands at 0x08000100.
            ulong BaseAddress = 0;
            char[] buffer = new char[MAX_HEXCHARS];
            byte[] bHex = new byte[MAX_HEXCHARS];

            while (srIn.EndOfStream == false)
            {
                lineNumber++;

                char c;
                do
                {
                    c = (char)srIn.Read();
                } while ((c != ':') && (!srIn.EndOfStream));

                if (srIn.EndOfStream)
                {
                    break; //stop reading lines iff we are past the end
                }

                if (c != ':')
                {
                    throw new InvalidDataException("Missing start of code character.");
                }

                // After the ':' a record holds two hex characters of byte count, four of address
                // offset and two of record type, then the data, then two of checksum.
                srIn.ReadBlock(buffer, 0, 2);
                byte NoOfBytes = Convert.ToByte(new string(buffer).Substring(0, 2), 16);

                srIn.ReadBlock(buffer, 0, 4);
                ulong BufferAddress = GetAddress(buffer, 4);
                BufferAddress += BaseAddress;

                srIn.ReadBlock(buffer, 0, 2);
                HexFileRecordType op = (HexFileRecordType)Convert.ToByte(new string(buffer).Substring(0, 2), 16);

                switch (op)
                {
                    // bHex is reused for every record. The region constructor copies the first
                    // NoOfBytes bytes, so later records do not change earlier regions.
                    case HexFileRecordType.Data:
                        srIn.ReadBlock(buffer, 0, NoOfBytes * 2);
                        for (int i = 0; i < NoOfBytes; i++)
                        {
                            bHex[i] = Convert.ToByte(new string(buffer).Substring(i * 2, 2), 16);
                        }
                        Regions.Add(new FWImageRegion(BufferAddress, bHex, NoOfBytes));
                        break;
                    case HexFileRecordType.EoF:
                        srIn.ReadBlock(buffer, 0, NoOfBytes * 2);
                        // Marks the most recently added region as the end of the image. An EoF
                        // record that comes before any data record throws
                        // ArgumentOutOfRangeException here.
                        Regions[Regions.Count - 1].Last = true;
                        break;
                    case HexFileRecordType.ExtendedSegmentAddress:
                        srIn.ReadBlock(buffer, 0, NoOfBytes * 2);
                        // Segment address payloads are shifted left by 4, so a payload of 1000
                        // gives a base of 0x10000.
                        BaseAddress = (GetAddress(buffer, NoOfBytes * 2) << 4);
                        break;
                    case HexFileRecordType.StartSegmentAddress:
                        srIn.ReadBlock(buffer, 0, NoOfBytes * 2);
                        break;
                    case HexFileRecordType.ExtLinearAddress:
                        srIn.ReadBlock(buffer, 0, NoOfBytes * 2);
                        BaseAddress = GetAddress(buffer, NoOfBytes * 2) << 16;
                        break;
                    case HexFileRecordType.StartLinearAddress:
                        srIn.ReadBlock(buffer, 0, NoOfBytes * 2);
                        break;
                }

                // Consumes the two-character checksum field so that the next scan begins after
                // this record.
                srIn.ReadBlock(buffer, 0, 2);
            }

            // Merges each region into its list neighbour when their addresses touch. After a merge
            // the absorbed region is removed and i is stepped back, so the grown region is tested
            // against its new neighbour. For example, three 16-byte regions at 0x00, 0x10 and 0x20
            // end up as one 48-byte region at 0x00.
            for (int i = 0; i < (Regions.Count - 1); i++)
            {
                if (Regions[i].Merge(Regions[i + 1]))
                {
                    Regions.Remove(Regions[i + 1]);
                    i--;
                }
            }

            Size = Regions.Sum(r => r.data.Length);

            // A file with no data records is rejected.
            if (Regions.Count() <= 0)
            {
                throw (new InvalidDataException("Empty FW file"));
            }
        }

        /// <summary>
        /// Reads from the stream's current position. Each region advances the position past its
        /// header and data, and reading continues until the end of the stream. Any error in a
        /// region is logged and rethrown as InvalidDataException.
        /// </summary>
        public FWImage(FileStream fs)
        {
            Regions = new List<FWImageRegion>();

            while (fs.Position != fs.Length)
            {
                try
                {
                    FWImageRegion fwImgRegion = new FWImageRegion(fs);
                    Size += fwImgRegion.data.Length; // update global variable
                    Regions.Add(fwImgRegion);
                }
                catch (Exception e)
                {
                    Logger.LogError("{0}:{1}:Exception:{2}{3}", LogHelper.TagSource, LogHelper.TagMethod, Environment.NewLine, e.ToString());
                    throw (new InvalidDataException("Invalid FW file"));
                }
            }
        }

        public byte[] GetBytes()
        {
            List<byte> bytes = new List<byte>();

            foreach (FWImageRegion region in Regions)
            {
                bytes.AddRange(region.GetBytes());
            }

            return bytes.ToArray();
        }
    }

    /// <summary>
    /// One contiguous block of image data at a start address. Its binary form is a 16-byte header
    /// (magic, 32-bit address, 32-bit length, last-flag byte, three spacer bytes, 16-bit checksum)
    /// followed by the data.
    /// </summary>
    public class FWImageRegion
    {
        private static ILogger Logger = LogRepository.Instance[LogHelper.Core];

        public static readonly char[] FW_REGION_MAGIC = { 'F', 'W' };
        

        /// <summary>
        /// starting address, zero or more bytes of data, and crc
        /// </summary>
        public ulong StartAddress { get; private set; }
        public byte[] data { get; private set; }
        /// <summary>
        /// Set only when a region is read from a stream, from the first spacer byte; GetBytes
        /// always writes that byte as zero.
        /// </summary>
        public int PaddingBytes { get; private set; }
        public bool Last = false;

        public ushort Crc { get; private set; }

        /// <summary>
        /// Copies the first bufferLen bytes, so the caller may reuse buffer afterwards.
        /// </summary>
        public FWImageRegion(ulong address, byte[] buffer, int bufferLen, bool Last = false)
        {
            this.Last = Last;
            this.StartAddress = address;
            data = new byte[bufferLen];
            Array.Copy(buffer, data, bufferLen);
        }

        public FWImageRegion(Stream stream)
        {
            BinaryReader br = new BinaryReader(stream);

            if (br.ReadChars(FW_REGION_MAGIC.Length).Take(FW_REGION_MAGIC.Length).SequenceEqual(FW_REGION_MAGIC) == false)
            {
                throw new InvalidDataException("Can't find magic for this sequence. Aborting");
            }

            StartAddress = br.ReadUInt32();
            uint dataLength = br.ReadUInt32();    // the data length

            // Only 0x01 marks the last region; any other value clears the flag.
            if (br.ReadByte() == 0x01)
            {
                Last = true;
            }
            else
            {
                Last = false;
            }

            PaddingBytes = br.ReadByte();
            br.ReadBytes(2);
            Crc = br.ReadUInt16();

            // Rejects a length that does not fit an int or, on a seekable stream, exceeds the
            // bytes left, before any data is read.
            if (dataLength > int.MaxValue || (stream.CanSeek && dataLength > stream.Length - stream.Position))
            {
                throw new InvalidDataException("Region data length exceeds the available data. Aborting");
            }

            data = br.ReadBytes((int)dataLength);
        }

        /// <summary>
        /// Joins otherRegion when it starts exactly where this region ends (it is appended and its
        /// Last flag is taken) or ends exactly where this region starts (it is prepended and this
        /// Last flag is kept). For example, this region at 0x100 with 16 bytes and another at 0x110
        /// become one 32-byte region at 0x100. Overlapping or separate regions return false.
        /// </summary>
        public bool Merge(FWImageRegion otherRegion)
        {
            bool retVal = false;

            if ((StartAddress + (ulong)this.data.Length) == otherRegion.StartAddress)
            {
                data = data.Concat(otherRegion.data).ToArray();
                Last = otherRegion.Last;
                retVal = true;
            }
            else if ((otherRegion.StartAddress + (ulong)otherRegion.data.Length) == StartAddress)
            {
                StartAddress = otherRegion.StartAddress;
                data = otherRegion.data.Concat(data).ToArray();
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Computes a 16-bit checksum over the buffer (two running sums modulo 255).
        /// </summary>
        /// <param name="data">buffer to have CRC computed</param>
        /// <returns></returns>
        public static ushort ComputeCrc(byte[] data)
        {
            // This is Fletcher-16. For bytes 01 02, sumA goes 1 then 3 and sumB goes 1 then 4,
            // giving 0x0403; an empty buffer gives 0.
            ushort sumA = 0;
            ushort sumB = 0;

            for (int i = 0; i < data.Length; i++)
            {
                sumA = (ushort)(((sumA) + data[i]) % 255);
                sumB = (ushort)(((sumB) + sumA) % 255);
            }
            return (ushort)((sumB << 8) | sumA);
        }


        /// <summary>
        /// raw bytes suitable for folding in with a complete file
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytes()
        {
            List<byte> bytes = new List<byte>();

            bytes.AddRange(System.Text.Encoding.ASCII.GetBytes(FW_REGION_MAGIC)); //      [magic]
            bytes.AddRange(BitConverter.GetBytes((uint)StartAddress));            //      [starting address ]
            bytes.AddRange(BitConverter.GetBytes((uint)data.Length));              //      [number of data bytes]
            if (Last == true)
            {
                bytes.Add(0x01); //Last page
            }
            else
            {
                bytes.Add(0x00);//NOT the Last page
            }
            bytes.AddRange(new byte[3]);  //     [spacer ]
            // The checksum is recomputed from the current data, so it covers merged data rather
            // than reusing the Crc read from a stream.
            bytes.AddRange(BitConverter.GetBytes(ComputeCrc(data)));               //      [image CRC]
            bytes.AddRange(data);                                                  //      [raw data bytes]
            return bytes.ToArray();
        }
    }
}
