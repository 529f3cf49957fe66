/*
 * Converts a custom CAN setup to and from a fixed 3780-byte little-endian blob, and back again;
 * the setup holds 12 receive and 12 transmit messages, each with eight signal slots. The
 * constructors fill every message and signal slot, so Encode and Decode can walk the arrays
 * without null checks. Decode fills a fresh default config field by field, in exactly the order
 * Encode writes them. If the first byte of a blob is not the layout version, Decode does not parse
 * it and returns defaults with WasReset set. Flag bits pack booleans and small enums into one byte
 * per message and one per signal.
 */
using System;
using System.IO;

namespace FENLAVIK.Models.Data.CustomCan
{
    /// <summary>
    /// Transmit-side message whose fields are written by Encode in a fixed 12-byte header followed
    /// by its eight signals.
    /// </summary>
    public class CustomCanTxMessage
    {
        public bool Enabled;
        public uint CanId;
        public bool Extended;
        public CustomCanTxMode Mode;
        /// <summary>
        /// Decode clamps stored rates to 1-1000, so this 10 survives only in fresh or reset
        /// configs.
        /// </summary>
        public ushort FreqHz = 10; // transmit rate
        public ushort TriggerLinkId; // 0 for periodic
        public CustomCanTxSignal[] Signals;

        public CustomCanTxMessage()
        {
            // Filled with fresh instances so every message carries exactly eight signals, which
            // the fixed blob size depends on.
            Signals = new CustomCanTxSignal[CustomCanConfig.SignalsPerMessage];
            for (int i = 0; i < Signals.Length; i++)
                Signals[i] = new CustomCanTxSignal();
        }
    }

    /// <summary>
    /// The whole CUSTOMCAN calibration blob (3780 bytes): 12 receive messages,
    /// 12 transmit messages, each with eight signal/data fields.
    /// </summary>
    public class CustomCanConfig
    {
        /// <summary>
        /// A receive message is 12 header bytes plus 8 signals of 19 bytes, giving 164. A transmit
        /// message is 12 plus 8 signals of 17 bytes, giving 148. A 4-byte header and 32 reserved
        /// trailing bytes complete the total.
        /// </summary>
        public const int BlobSize = 3780; // 4 + 12*164 + 12*148 + 32
        public const byte LayoutVersion = 2;
        public const int MaxRxMessages = 12;
        public const int MaxTxMessages = 12;
        public const int SignalsPerMessage = 8;

        /// <summary>
        /// Message-level and signal-level flags live in separate bytes, so FlagMsgExtended and
        /// FlagTxSigBigEndian can share 0x02 without clashing.
        /// </summary>
        const byte FlagEnable = 0x01;
        const byte FlagMsgExtended = 0x02;
        const byte FlagRxBigEndian = 0x04;
        const byte FlagRxMux = 0x08;
        const byte FlagTxSigBigEndian = 0x02;
        const byte FlagTxSigSigned = 0x04;

        public CustomCanRxMessage[] RxMessages;
        public CustomCanTxMessage[] TxMessages;

        /// <summary>True when the blob did not carry the expected layout version.</summary>
        public bool WasReset { get; private set; }

        public CustomCanConfig()
        {
            RxMessages = new CustomCanRxMessage[MaxRxMessages];
            for (int i = 0; i < MaxRxMessages; i++) RxMessages[i] = new CustomCanRxMessage();
            TxMessages = new CustomCanTxMessage[MaxTxMessages];
            for (int i = 0; i < MaxTxMessages; i++) TxMessages[i] = new CustomCanTxMessage();
        }

        public byte[] Encode()
        {
            using (MemoryStream ms = new MemoryStream(BlobSize))
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                // Header of version, receive count, transmit count and a reserved byte; Decode
                // checks only the version.
                w.Write(LayoutVersion);
                w.Write((byte)MaxRxMessages);
                w.Write((byte)MaxTxMessages);
                w.Write((byte)0); // reserved

                foreach (CustomCanRxMessage m in RxMessages)
                {
                    w.Write(m.CanId);
                    byte flags = 0;
                    if (m.Enabled) flags |= FlagEnable;
                    if (m.Extended) flags |= FlagMsgExtended;
                    if (m.BigEndian) flags |= FlagRxBigEndian;
                    if (m.MuxEnabled) flags |= FlagRxMux;
                    w.Write(flags);
                    w.Write((byte)m.MuxStartBit);
                    w.Write((byte)m.MuxBitLength);
                    // Padding byte that keeps MuxMatch at a fixed offset within the 12-byte
                    // message header.
                    w.Write((byte)0);
                    w.Write(m.MuxMatch);

                    foreach (CustomCanRxSignal s in m.Signals)
                    {
                        // Bit 0 is enable and the format enum sits from bit 1 up, where Decode
                        // reads back two bits; for example, an enabled signal with format 2 gives
                        // 1 | 4 = 5.
                        byte sf = (byte)(((s.Enabled ? 1 : 0) | ((byte)s.Format << 1)));
                        w.Write(sf);
                        w.Write((byte)s.StartBit);
                        w.Write((byte)s.BitLength);
                        w.Write(s.Mult);
                        w.Write(s.Offset);
                        w.Write(s.TimeoutMs);
                        w.Write(s.Fallback);
                        w.Write(s.DstLinkId);
                    }
                }

                foreach (CustomCanTxMessage m in TxMessages)
                {
                    w.Write(m.CanId);
                    byte flags = 0;
                    if (m.Enabled) flags |= FlagEnable;
                    if (m.Extended) flags |= FlagMsgExtended;
                    // Mode occupies bits 2-3; an enabled standard message with mode 1 gives 0x01 |
                    // 0x04 = 0x05.
                    flags |= (byte)((byte)m.Mode << 2);
                    w.Write(flags);
                    // Padding byte, then rate, trigger and two more padding bytes complete the
                    // 12-byte transmit header.
                    w.Write((byte)0);
                    w.Write(m.FreqHz);
                    w.Write(m.TriggerLinkId);
                    w.Write((ushort)0);

                    foreach (CustomCanTxSignal s in m.Signals)
                    {
                        byte sf = 0;
                        if (s.Enabled) sf |= FlagEnable;
                        if (s.BigEndian) sf |= FlagTxSigBigEndian;
                        if (s.Signed) sf |= FlagTxSigSigned;
                        w.Write(sf);
                        w.Write((byte)s.StartBit);
                        w.Write((byte)s.BitLength);
                        w.Write(s.Mult);
                        w.Write(s.Offset);
                        w.Write(s.SrcLinkId);
                        w.Write(s.ConstValue);
                    }
                }

                // Reserved trailer that Decode skips.
                w.Write(new byte[32]);

                byte[] blob = ms.ToArray();
                // The length check catches a field whose written size no longer matches the layout
                // arithmetic, or an array of the wrong count, before a wrong-sized blob is
                // returned.
                if (blob.Length != BlobSize)
                    throw new InvalidOperationException(string.Format("Custom CAN blob encoded to {0} bytes, expected {1}.", blob.Length, BlobSize));
                return blob;
            }
        }

        public static CustomCanConfig Decode(byte[] blob)
        {
            // Null or any other length is rejected rather than read in part.
            if (blob == null || blob.Length != BlobSize)
                throw new ArgumentException(string.Format("Custom CAN blob must be exactly {0} bytes.", BlobSize));

            CustomCanConfig cfg = new CustomCanConfig();
            // Only the version byte is checked before the fields are trusted; a mismatch leaves
            // every field at its constructor default.
            if (blob[0] != LayoutVersion)
            {
                // Unknown layout: keep the defaults.
                cfg.WasReset = true;
                return cfg;
            }

            using (MemoryStream ms = new MemoryStream(blob))
            using (BinaryReader r = new BinaryReader(ms))
            {
                // The stored counts are skipped, not compared; the loops always read 12 receive
                // and 12 transmit slots.
                r.ReadBytes(4); // version, rx count, tx count, reserved

                foreach (CustomCanRxMessage m in cfg.RxMessages)
                {
                    m.CanId = r.ReadUInt32();
                    byte flags = r.ReadByte();
                    m.Enabled = (flags & FlagEnable) != 0;
                    m.Extended = (flags & FlagMsgExtended) != 0;
                    m.BigEndian = (flags & FlagRxBigEndian) != 0;
                    m.MuxEnabled = (flags & FlagRxMux) != 0;
                    m.MuxStartBit = r.ReadByte();
                    m.MuxBitLength = r.ReadByte();
                    // Skips the padding byte Encode writes after the mux length.
                    r.ReadByte();
                    m.MuxMatch = r.ReadUInt32();

                    foreach (CustomCanRxSignal s in m.Signals)
                    {
                        byte sf = r.ReadByte();
                        s.Enabled = (sf & FlagEnable) != 0;
                        // Only two format bits are read back, so format values from 0 to 3 survive
                        // a round trip.
                        s.Format = (CustomCanSignalFormat)((sf >> 1) & 0x03);
                        s.StartBit = r.ReadByte();
                        s.BitLength = r.ReadByte();
                        s.Mult = r.ReadSingle();
                        s.Offset = r.ReadSingle();
                        s.TimeoutMs = r.ReadUInt16();
                        s.Fallback = r.ReadSingle();
                        s.DstLinkId = r.ReadUInt16();
                    }
                }

                foreach (CustomCanTxMessage m in cfg.TxMessages)
                {
                    m.CanId = r.ReadUInt32();
                    byte flags = r.ReadByte();
                    m.Enabled = (flags & FlagEnable) != 0;
                    m.Extended = (flags & FlagMsgExtended) != 0;
                    // Mode is read from bits 2-3, matching the shift in Encode.
                    m.Mode = (CustomCanTxMode)((flags >> 2) & 0x03);
                    r.ReadByte();
                    ushort freq = r.ReadUInt16();
                    // Clamps to the validator's 1-1000 Hz range, so a stored 0 becomes 1 and 5000
                    // becomes 1000.
                    m.FreqHz = (ushort)Math.Min(Math.Max((int)freq, 1), 1000);
                    m.TriggerLinkId = r.ReadUInt16();
                    // Skips the two padding bytes that end the transmit header.
                    r.ReadUInt16();

                    foreach (CustomCanTxSignal s in m.Signals)
                    {
                        byte sf = r.ReadByte();
                        s.Enabled = (sf & FlagEnable) != 0;
                        s.BigEndian = (sf & FlagTxSigBigEndian) != 0;
                        s.Signed = (sf & FlagTxSigSigned) != 0;
                        s.StartBit = r.ReadByte();
                        s.BitLength = r.ReadByte();
                        s.Mult = r.ReadSingle();
                        s.Offset = r.ReadSingle();
                        s.SrcLinkId = r.ReadUInt16();
                        s.ConstValue = r.ReadSingle();
                    }
                }
                // trailing 32 bytes reserved; ignore
            }
            // The reader has consumed every byte except the 32-byte trailer.
            return cfg;
        }
    }
}
