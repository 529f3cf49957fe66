/*
 * Decodes fault log data read from the ECU into objects and collects them into a diagnostic
 * report. Fixed-size binary layouts are parsed field by field with BitConverter, which follows the
 * host's byte order: the GET_INFO block, summary entries, log records and, inside checkpoint
 * records, checkpoint entries. An occurrence record carries a captured frame whose bytes only make
 * sense with a frame layout. FaultDiagnosticReport therefore keeps the layout beside the records
 * and decodes through FaultFrameDecoder. FaultStamps converts the hour and RTC stamps that these
 * types share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FENLAVIK.Models.Data.Faults
{
    /// <summary>
    /// Engine hour and RTC stamps. RTC minutes count from 2020-01-01; a value of 0 means the stamp has no date.
    /// </summary>
    public static class FaultStamps
    {
        /// <summary>
        /// The kind is Unspecified because stamps carry no time zone, so converted times are
        /// treated as neither local nor UTC.
        /// </summary>
        public static readonly DateTime RtcEpoch = new DateTime( 2020, 1, 1, 0, 0, 0, DateTimeKind.Unspecified );

        /// <summary>
        /// Stamps count hundredths of an hour, so 12345 becomes 123.45.
        /// </summary>
        public static float Hours(uint hoursX100)
        {
            return hoursX100 / 100f;
        }

        public static string HoursText(uint hoursX100)
        {
            // The invariant culture keeps the decimal point fixed, so 12345 always prints as
            // "123.45 h".
            return ( hoursX100 / 100.0 ).ToString( "0.00", CultureInfo.InvariantCulture ) + " h";
        }

        public static DateTime? Rtc(uint minutes)
        {
            // Zero means no date and gives null. Any other value is added as minutes to the epoch,
            // so 1440 is one day after RtcEpoch.
            return minutes == 0 ? (DateTime?)null : RtcEpoch.AddMinutes( minutes );
        }

        public static string RtcText(uint minutes)
        {
            DateTime? time = Rtc( minutes );
            return time.HasValue ? time.Value.ToString( "yyyy-MM-dd HH:mm" ) : "no date";
        }

        public static string RtcIso(uint minutes)
        {
            DateTime? time = Rtc( minutes );
            // Machine-readable form using the invariant culture. Seconds are always 00 because
            // stamps count whole minutes, and an undated stamp gives null rather than text.
            return time.HasValue ? time.Value.ToString( "yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture ) : null;
        }
    }

    /// <summary>Payload of the GET_INFO command.</summary>
    public class FaultLogInfo
    {
        /// <summary>
        /// Sum of the fields read by the payload constructor: eight 2 byte values, one 4 byte hour
        /// stamp, two 1 byte enums and a 2 byte count.
        /// </summary>
        public const int SERIALIZED_SIZE = 24;

        public ushort CatalogueVersion { get; set; }
        public ushort NumCodes { get; set; }
        public ushort SlotSize { get; set; }
        public ushort FrameLength { get; set; }
        public ushort NumFrameLinks { get; set; }
        public ushort LogCapacity { get; set; }
        public ushort LogUsed { get; set; }
        public ushort NumSummary { get; set; }
        public uint EngineHoursX100 { get; set; }
        public FaultLogMode Mode { get; set; }
        public FaultLogStatus LogStatus { get; set; }
        public ushort Dropped { get; set; }

        public float EngineHours { get { return FaultStamps.Hours( EngineHoursX100 ); } }

        public FaultLogInfo()
        {
        }

        public FaultLogInfo(byte[] payload, int off)
        {
            // Checks that the whole block fits after off before reading anything, so a short
            // payload throws here rather than partway through.
            if (payload.Length < off + SERIALIZED_SIZE)
            {
                throw new ArgumentException( "GET_INFO payload too short" );
            }

            CatalogueVersion = BitConverter.ToUInt16( payload, off );
            off += 2;
            NumCodes = BitConverter.ToUInt16( payload, off );
            off += 2;
            SlotSize = BitConverter.ToUInt16( payload, off );
            off += 2;
            FrameLength = BitConverter.ToUInt16( payload, off );
            off += 2;
            NumFrameLinks = BitConverter.ToUInt16( payload, off );
            off += 2;
            LogCapacity = BitConverter.ToUInt16( payload, off );
            off += 2;
            LogUsed = BitConverter.ToUInt16( payload, off );
            off += 2;
            NumSummary = BitConverter.ToUInt16( payload, off );
            off += 2;
            EngineHoursX100 = BitConverter.ToUInt32( payload, off );
            off += 4;
            // Single bytes are cast to the enums without a range check. FaultEnumText shows
            // undefined values by their number.
            Mode = (FaultLogMode)payload[off];
            off++;
            LogStatus = (FaultLogStatus)payload[off];
            off++;
            Dropped = BitConverter.ToUInt16( payload, off );
        }
    }

    /// <summary>One field of a captured frame: its link id and byte size.</summary>
    public class FaultFrameLayoutEntry
    {
        /// <summary>
        /// A 2 byte link id followed by a 1 byte size.
        /// </summary>
        public const int SERIALIZED_SIZE = 3;

        public ushort LinkId { get; set; }
        /// <summary>Size of the field in bytes.</summary>
        public byte Size { get; set; }
        /// <summary>When unset, the type follows from Size.</summary>
        public ReportingType? Type { get; set; }
        /// <summary>
        /// No constructor here sets Name or Unit; they stay null until assigned.
        /// </summary>
        public string Name { get; set; }
        public string Unit { get; set; }

        public FaultFrameLayoutEntry()
        {
        }

        public FaultFrameLayoutEntry(ushort linkId, byte size)
        {
            LinkId = linkId;
            Size = size;
        }

        /// <summary>
        /// There is no length check here. A buffer shorter than off plus 3 makes BitConverter or
        /// the array indexer throw.
        /// </summary>
        public FaultFrameLayoutEntry(byte[] payload, int off)
        {
            LinkId = BitConverter.ToUInt16( payload, off );
            Size = payload[off + 2];
        }

        /// <summary>Type, or one derived from Size when unset.</summary>
        public ReportingType EffectiveType
        {
            get
            {
                if (Type.HasValue)
                {
                    return Type.Value;
                }

                // Size 1 or 2 reads as an unsigned integer. Any other size, 4 or not, falls to
                // FLOAT_4B, which Decode reads as a float only when the size is exactly 4.
                switch (Size)
                {
                    case 1: return ReportingType.UINT_1B;
                    case 2: return ReportingType.UINT_2B;
                    default: return ReportingType.FLOAT_4B;
                }
            }
        }
    }

    /// <summary>One entry of the fault summary.</summary>
    public class FaultSummaryEntry
    {
        /// <summary>
        /// A 2 byte code, two 1 byte enums, a 2 byte count and five 4 byte values: 2+1+1+2+20
        /// bytes.
        /// </summary>
        public const int SERIALIZED_SIZE = 26;

        public ushort Code { get; set; }
        public FaultState State { get; set; }
        public FaultSeverity Severity { get; set; }
        public ushort Count { get; set; }
        public uint Lifetime { get; set; }
        public uint FirstHoursX100 { get; set; }
        public uint FirstRtc { get; set; }
        public uint LastHoursX100 { get; set; }
        public uint LastRtc { get; set; }

        public FaultSummaryEntry()
        {
        }

        public FaultSummaryEntry(byte[] payload, int off)
        {
            if (payload.Length < off + SERIALIZED_SIZE)
            {
                throw new ArgumentException( "Summary entry payload too short" );
            }

            Code = BitConverter.ToUInt16( payload, off );
            off += 2;
            State = (FaultState)payload[off];
            off++;
            Severity = (FaultSeverity)payload[off];
            off++;
            Count = BitConverter.ToUInt16( payload, off );
            off += 2;
            Lifetime = BitConverter.ToUInt32( payload, off );
            off += 4;
            FirstHoursX100 = BitConverter.ToUInt32( payload, off );
            off += 4;
            FirstRtc = BitConverter.ToUInt32( payload, off );
            off += 4;
            LastHoursX100 = BitConverter.ToUInt32( payload, off );
            off += 4;
            LastRtc = BitConverter.ToUInt32( payload, off );
        }

        public FaultCode CatalogueEntry
        {
            // Known codes come from the catalogue. Unknown codes keep the severity reported in
            // this entry instead of the Warning that Lookup would give.
            get { return FaultCatalogue.IsKnown( Code ) ? FaultCatalogue.Lookup( Code ) : FaultCode.Unknown( Code, Severity ); }
        }

        public bool IsActive { get { return FaultEnumText.IsActive( State ); } }
        public DateTime? FirstTime { get { return FaultStamps.Rtc( FirstRtc ); } }
        public DateTime? LastTime { get { return FaultStamps.Rtc( LastRtc ); } }
    }

    /// <summary>One 24 byte entry of a checkpoint body.</summary>
    public class FaultCheckpointEntry
    {
        /// <summary>
        /// Same fields as a summary entry without State and Severity, so 26 minus 2 bytes.
        /// </summary>
        public const int SERIALIZED_SIZE = 24;

        public ushort Code { get; set; }
        public ushort Count { get; set; }
        public uint Lifetime { get; set; }
        public uint FirstHoursX100 { get; set; }
        public uint FirstRtc { get; set; }
        public uint LastHoursX100 { get; set; }
        public uint LastRtc { get; set; }

        public FaultCheckpointEntry()
        {
        }

        /// <summary>
        /// There is no bounds check here. CheckpointEntries calls this only when a full entry fits
        /// in the body.
        /// </summary>
        public FaultCheckpointEntry(byte[] body, int off)
        {
            Code = BitConverter.ToUInt16( body, off );
            off += 2;
            Count = BitConverter.ToUInt16( body, off );
            off += 2;
            Lifetime = BitConverter.ToUInt32( body, off );
            off += 4;
            FirstHoursX100 = BitConverter.ToUInt32( body, off );
            off += 4;
            FirstRtc = BitConverter.ToUInt32( body, off );
            off += 4;
            LastHoursX100 = BitConverter.ToUInt32( body, off );
            off += 4;
            LastRtc = BitConverter.ToUInt32( body, off );
        }
    }

    /// <summary>
    /// One fixed size log record: a 28 byte header followed by its body.
    /// </summary>
    public class FaultLogRecord
    {
        public const ushort MAGIC = 0xFA17;
        /// <summary>
        /// Header fields read by the constructor: 2+1+1+4+2+2+4+4+4+2+2 bytes.
        /// </summary>
        public const int HEADER_SIZE = 28;

        /// <summary>
        /// Ordinal comes from the caller, not from the record bytes, and it is the value that
        /// FaultDiagnosticReport.GetRecord matches.
        /// </summary>
        public int Ordinal { get; set; }
        public ushort Magic { get; set; }
        public FaultRecordType Type { get; set; }
        public byte CatalogueVersion { get; set; }
        public uint Seq { get; set; }
        public ushort Code { get; set; }
        public ushort Count { get; set; }
        public uint Lifetime { get; set; }
        public uint HoursX100 { get; set; }
        public uint Rtc { get; set; }
        public ushort BodyLength { get; set; }
        public ushort SlotSize { get; set; }
        public byte[] Body { get; set; } = new byte[0];

        public FaultLogRecord()
        {
        }

        /// <summary>Reads one fixed size record of <paramref name="size"/> bytes at <paramref name="off"/>.</summary>
        public FaultLogRecord(int ordinal, byte[] @record, int off, int size)
        {
            // Both the declared slot and the buffer must hold a full header. The body can still be
            // cut short below.
            if (size < HEADER_SIZE || @record.Length < off + HEADER_SIZE)
            {
                throw new ArgumentException( "Fault record shorter than its header" );
            }

            Ordinal = ordinal;
            Magic = BitConverter.ToUInt16( @record, off );
            off += 2;
            Type = (FaultRecordType)@record[off];
            off++;
            CatalogueVersion = @record[off];
            off++;
            Seq = BitConverter.ToUInt32( @record, off );
            off += 4;
            Code = BitConverter.ToUInt16( @record, off );
            off += 2;
            Count = BitConverter.ToUInt16( @record, off );
            off += 2;
            Lifetime = BitConverter.ToUInt32( @record, off );
            off += 4;
            HoursX100 = BitConverter.ToUInt32( @record, off );
            off += 4;
            Rtc = BitConverter.ToUInt32( @record, off );
            off += 4;
            BodyLength = BitConverter.ToUInt16( @record, off );
            off += 2;
            SlotSize = BitConverter.ToUInt16( @record, off );
            off += 2;

            // After the header reads, off points at the body. The body is limited by the slot and
            // by the buffer, then by BodyLength. Example: with size 64 and BodyLength 50, the
            // capacity is 36, so only 36 bytes are kept.
            int bodyCapacity = Math.Min( size - HEADER_SIZE, @record.Length - off );
            int length = Math.Max( 0, Math.Min( BodyLength, bodyCapacity ) );
            Body = new byte[length];
            Array.Copy( @record, off, Body, 0, length );
        }

        /// <summary>
        /// Only the magic value is compared. The constructor keeps records whose magic does not
        /// match, so callers must check this.
        /// </summary>
        public bool IsValid { get { return Magic == MAGIC; } }
        /// <summary>
        /// Uses Lookup, so an unknown code falls back to Warning severity, unlike
        /// FaultSummaryEntry, which keeps the reported severity.
        /// </summary>
        public FaultCode CatalogueEntry { get { return FaultCatalogue.Lookup( Code ); } }
        public float Hours { get { return FaultStamps.Hours( HoursX100 ); } }
        /// <summary>RTC time; null when the record has no date.</summary>
        public DateTime? Time { get { return FaultStamps.Rtc( Rtc ); } }

        public FaultLogMode? ConfigOldMode
        {
            // A Config body holds the old mode in byte 0 and the new mode in byte 1. Both getters
            // need two bytes, so when one has a value the other does too.
            get { return Type == FaultRecordType.Config && Body.Length >= 2 ? (FaultLogMode?)Body[0] : null; }
        }

        public FaultLogMode? ConfigNewMode
        {
            get { return Type == FaultRecordType.Config && Body.Length >= 2 ? (FaultLogMode?)Body[1] : null; }
        }

        /// <summary>Hour stamp at the start of a checkpoint body.</summary>
        public uint? CheckpointHoursX100
        {
            // Checkpoint body layout: a 4 byte hour stamp, a 2 byte entry count at offset 4, then
            // 24 byte entries from offset 6.
            get { return Type == FaultRecordType.Checkpoint && Body.Length >= 4 ? (uint?)BitConverter.ToUInt32( Body, 0 ) : null; }
        }

        /// <summary>The entries held in a checkpoint body.</summary>
        public List<FaultCheckpointEntry> CheckpointEntries
        {
            get
            {
                // A new list is built on every read of this property.
                List<FaultCheckpointEntry> entries = new List<FaultCheckpointEntry>();
                if (Type != FaultRecordType.Checkpoint || Body.Length < 6)
                {
                    return entries;
                }

                int count = BitConverter.ToUInt16( Body, 4 );
                // Stops at the declared count or at the first entry that would run past the body.
                // Example: a 54 byte body declaring 3 entries yields 2, at offsets 6 and 30,
                // because a third entry would end at byte 78.
                for (int off = 6, i = 0; i < count && off + FaultCheckpointEntry.SERIALIZED_SIZE <= Body.Length; off += FaultCheckpointEntry.SERIALIZED_SIZE, i++)
                {
                    entries.Add( new FaultCheckpointEntry( Body, off ) );
                }

                return entries;
            }
        }

        /// <summary>One-line description of the record.</summary>
        public string Description
        {
            get
            {
                switch (Type)
                {
                    case FaultRecordType.Occurrence:
                        return CatalogueEntry.Name;
                    case FaultRecordType.Config:
                        // Reading ConfigNewMode.Value here cannot fail, because both modes share
                        // the same condition.
                        return ConfigOldMode.HasValue
                            ? "Logging mode changed: " + ConfigOldMode.Value.Text() + " -> " + ConfigNewMode.Value.Text()
                            : "Logging mode changed";
                    case FaultRecordType.Checkpoint:
                        // Counts the parsed entries, which can be fewer than the count stored in
                        // the body.
                        return "Checkpoint (" + CheckpointEntries.Count + " codes)";
                    case FaultRecordType.Clear:
                        return "Counters cleared";
                    default:
                        return Type.Text();
                }
            }
        }
    }

    /// <summary>One decoded value from a captured frame.</summary>
    public class FaultFrameValue
    {
        public FaultFrameValue(FaultFrameLayoutEntry entry, float value)
        {
            Entry = entry;
            Value = value;
        }

        public FaultFrameLayoutEntry Entry { get; private set; }
        public ushort LinkId { get { return Entry.LinkId; } }
        public float Value { get; private set; }
    }

    /// <summary>Decodes frame bytes using a frame layout.</summary>
    public static class FaultFrameDecoder
    {
        /// <summary>Fault bits carried by one link.</summary>
        public const int BITS_PER_LINK = 24;

        /// <summary>
        /// Fields sit back to back in layout order, each Size bytes long. Decoding stops at the
        /// first zero size or at the first field that would overrun the body, so the result can be
        /// shorter than the layout. A null layout or body gives an empty list.
        /// </summary>
        public static List<FaultFrameValue> Decode(IList<FaultFrameLayoutEntry> layout, byte[] body)
        {
            List<FaultFrameValue> result = new List<FaultFrameValue>( layout != null ? layout.Count : 0 );
            if (layout == null || body == null)
            {
                return result;
            }

            int offset = 0;
            foreach (FaultFrameLayoutEntry entry in layout)
            {
                int size = entry.Size;
                if (size <= 0)
                {
                    break;
                }
                if (offset + size > body.Length)
                {
                    break;
                }

                float value;
                switch (entry.EffectiveType)
                {
                    case ReportingType.FLOAT_4B:
                        // A 4 byte field is read as a float. A FLOAT_4B entry of any other size is
                        // read as an unsigned integer.
                        value = size == 4 ? BitConverter.ToSingle( body, offset ) : ReadInteger( body, offset, size, false );
                        break;
                    case ReportingType.INT_1B:
                    case ReportingType.INT_2B:
                        // Only the 1 and 2 byte signed types are read as signed; every other type
                        // is read unsigned.
                        value = ReadInteger( body, offset, size, true );
                        break;
                    default:
                        value = ReadInteger( body, offset, size, false );
                        break;
                }

                result.Add( new FaultFrameValue( entry, value ) );
                offset += size;
            }

            return result;
        }

        private static float ReadInteger(byte[] body, int off, int size, bool signed)
        {
            switch (size)
            {
                case 1:
                    return signed ? (float)(sbyte)body[off] : body[off];
                case 2:
                    return signed ? (float)BitConverter.ToInt16( body, off ) : BitConverter.ToUInt16( body, off );
                case 4:
                    return signed ? (float)BitConverter.ToInt32( body, off ) : BitConverter.ToUInt32( body, off );
                default:
                    // Sizes other than 1, 2 and 4 give 0, while Decode still advances by the full
                    // size.
                    return 0;
            }
        }

        /// <summary>
        /// Indexes of the faults set in three 24 bit words. NaN or non-positive words are ignored.
        /// </summary>
        public static HashSet<int> ActiveIndexes(float bits0, float bits1, float bits2)
        {
            // Word 0 fills indexes 0 to 23, word 1 fills 24 to 47 and word 2 fills 48 to 71.
            HashSet<int> result = new HashSet<int>();
            AddBits( result, bits0, 0 );
            AddBits( result, bits1, BITS_PER_LINK );
            AddBits( result, bits2, BITS_PER_LINK * 2 );
            return result;
        }

        private static void AddBits(HashSet<int> set, float word, int baseIndex)
        {
            if (float.IsNaN( word ) || word <= 0)
            {
                return;
            }

            // The cast truncates to an integer, and a float holds every integer below 2^24
            // exactly. Example: 5.0 sets bits 0 and 2, so with baseIndex 24 it adds 24 and 26.
            // Bits above 23 are ignored.
            int bits = (int)word;
            for (int bit = 0; bit < BITS_PER_LINK; bit++)
            {
                if ((bits & ( 1 << bit )) != 0)
                {
                    set.Add( baseIndex + bit );
                }
            }
        }
    }

    /// <summary>Identification of the ECU a report came from.</summary>
    public class FaultReportEcuInfo
    {
        public string Product { get; set; } = string.Empty;
        public string Model { get; set; } = string.Empty;
        public string DefVersion { get; set; } = string.Empty;
        public string FirmwareVersion { get; set; } = string.Empty;
        public string Uuid { get; set; } = string.Empty;
    }

    /// <summary>
    /// A capture of the fault history, stored together with the frame layout its records were captured with.
    /// </summary>
    public class FaultDiagnosticReport
    {
        public const string FORMAT = "fenlavik-fault-report";
        public const int FORMAT_VERSION = 1;

        /// <summary>
        /// Set to local time when the object is constructed, unless it is assigned later.
        /// </summary>
        public DateTime Created { get; set; } = DateTime.Now;
        public FaultReportEcuInfo Ecu { get; set; } = new FaultReportEcuInfo();
        /// <summary>
        /// Defaults to the catalogue version of this program.
        /// </summary>
        public ushort CatalogueVersion { get; set; } = FaultCatalogue.VERSION;

        /// <summary>Null when the info was not read.</summary>
        public FaultLogInfo Info { get; set; }
        public List<FaultFrameLayoutEntry> FrameLayout { get; set; } = new List<FaultFrameLayoutEntry>();
        public List<FaultSummaryEntry> Summary { get; set; } = new List<FaultSummaryEntry>();
        public List<FaultLogRecord> Records { get; set; } = new List<FaultLogRecord>();

        /// <summary>False when the record history was not read completely.</summary>
        public bool HistoryComplete { get; set; }

        public bool HasInfo { get { return Info != null; } }
        /// <summary>
        /// Counts the summary entries whose count is nonzero.
        /// </summary>
        public int CodesWithCount { get { return Summary.Count( entry => entry.Count > 0 ); } }

        public FaultLogRecord GetRecord(int ordinal)
        {
            // Searches the records in order by Ordinal. It returns null when no record has that
            // ordinal, and the first match if several share it.
            return Records.FirstOrDefault( record => record.Ordinal == ordinal );
        }

        /// <summary>Decoded frame values for an occurrence record, using the captured layout.</summary>
        public List<FaultFrameValue> DecodeFrame(FaultLogRecord record)
        {
            // Decodes only occurrence records, and always uses the FrameLayout stored in this
            // report. Any other record type gets an empty list.
            return record == null || record.Type != FaultRecordType.Occurrence ? new List<FaultFrameValue>() : FaultFrameDecoder.Decode( FrameLayout, record.Body );
        }

        public FaultDiagnosticReport Clone()
        {
            // The ECU info and the lists are copied, but Info and the list elements are shared
            // with the original. Changing a record or an entry through the clone therefore changes
            // it in both reports.
            return new FaultDiagnosticReport
                   {
                       Created = Created,
                       Ecu =
                           new FaultReportEcuInfo
                           {
                               Product = Ecu.Product, Model = Ecu.Model, DefVersion = Ecu.DefVersion,
                               FirmwareVersion = Ecu.FirmwareVersion, Uuid = Ecu.Uuid
                           },
                       Info = Info, CatalogueVersion = CatalogueVersion, FrameLayout = new List<FaultFrameLayoutEntry>( FrameLayout ),
                       Summary = new List<FaultSummaryEntry>( Summary ), Records = new List<FaultLogRecord>( Records ), HistoryComplete = HistoryComplete
                   };
        }
    }
}
