/*
 * Describes one live data channel reported by the device, loaded from XML and extending DataModel.
 * Setting Value raises a change event with the previous value, appends a timestamped sample to a
 * rolling history of at most MAX_SAMPLE_COUNT entries and widens the all-time min and max. The
 * static helpers decode one value from a packed report payload according to DataReportType and
 * return its byte size, so a caller can step through several channels in one payload.
 * GetValueString turns the value into display text, either through the TextValues lookup table or
 * through the format chosen by DataTypeSet.
 */
using FENLAVIK.Log;
using FENLAVIK.Models.MeasurementUnits;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace FENLAVIK.Models
{
    [XmlRoot(ElementName = "DataLinkModel")]
    public class DataLinkModel : DataModel
    {
        /// <summary>
        /// Text returned by the lookups when a text table exists but has no entry for the value.
        /// </summary>
        [XmlIgnore]
        private readonly string VALUE_NOT_IN_DICT = "N/A";
        [XmlIgnore]
        MeasurementUnit[] measurementUnits = new MeasurementUnit[0];

        /// <summary>
        /// Filled by the TextValues setter; keys are matched exactly as floats.
        /// </summary>
        [XmlIgnore]
        private Dictionary<float, string> TextValuesDictionary { get; set; } = new Dictionary<float, string>();
        [XmlIgnore]
        TextValueModel[] textValues;
        [XmlIgnore]
        float _value;
        
        /// <summary>
        /// Starts at negative infinity so the first sample sets it; it is never reset, so it covers
        /// every sample since creation, not just those still queued.
        /// </summary>
        [XmlIgnore]
        float historicalValueMax = Single.NegativeInfinity;
        /// <summary>
        /// Starts at positive infinity so the first sample sets it, and like the maximum it is
        /// never reset.
        /// </summary>
        [XmlIgnore]
        float historicalValueMin = Single.PositiveInfinity;
        [XmlIgnore]
        public const int MAX_SAMPLE_COUNT = 1200;
        /// <summary>
        /// Pairs of DateTime ticks and value, oldest first; the Value setter keeps the count at
        /// MAX_SAMPLE_COUNT.
        /// </summary>
        [XmlIgnore]
        ConcurrentQueue<Tuple<long,float>> historicalValues = new ConcurrentQueue<Tuple<long, float>>();
        [XmlIgnore]
        public MeasurementUnitType MeasurementUnitTypes { get; private set; }

        [XmlIgnore]
        public bool IsAnalogTemperatureReading { get; private set; }

        [XmlIgnore]
        public bool IsAnalogReading { get; private set; }

        public delegate void DataLinkValueChangedHandler(DataLinkModel dataLink, float prevVal);
        public event DataLinkValueChangedHandler DataLinkValueChangedEv;

        /// <summary>
        /// Wire encoding of the channel; SetReportType casts the device's byte straight to these
        /// values.
        /// </summary>
        public enum ReportingType : byte
        {
            FLOAT_4B = 0,
            INT_2B = 1,
            UINT_2B = 2,
            INT_1B = 3,
            UINT_1B = 4,
            BOOL_1B = 5
        }

        public enum DataSource : int
        {
            NONE = 0,
            RPM = 1,
            MAP = 2,
            TPS = 3,
            AFR_ERR = 4,
            SYNC_STATUS = 5,
            INJ_MAX_DUTY_CNT = 6,
            TPS_RAW = 7
        }

        public enum DataType : int
        {
            Normal,
            TrimModPercent,
            Percent,
            ADCRaw
        }

        [XmlArray(ElementName = "MeasurementUnitTypes")]
        [XmlArrayItem(typeof(Raw))]
        [XmlArrayItem(typeof(Volt))]
        [XmlArrayItem(typeof(Ohm))]
        public MeasurementUnit[] MeasurementUnits {

            get
            {
                return measurementUnits;
            }

            // A null array is ignored and the previous units stay. The unit types are OR-ed from
            // Unknown, so an array holding a Volt and an Ohm unit sets both IsAnalogReading and
            // IsAnalogTemperatureReading.
            set
            {
                if (value != null)
                {
                    measurementUnits = value;
                    MeasurementUnitTypes = MeasurementUnitType.Unknown;
                    foreach (MeasurementUnit unit in value)
                    {
                        this.MeasurementUnitTypes |= unit.MeasurementUnitType;
                    }

                    IsAnalogReading = MeasurementUnitTypes.HasFlag(MeasurementUnitType.Volt);
                    IsAnalogTemperatureReading = MeasurementUnitTypes.HasFlag(MeasurementUnitType.Ohm);
                }
            }
        }

        [XmlElement(ElementName = "name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "measureUnit")]
        public string MeasureUnit { get; set; }

        [XmlElement(ElementName = "StandardLogging")]
        public bool StandardLogging { get; set; }

        [XmlArray(ElementName = "TextValues")]
        public TextValueModel[] TextValues
        {
            get {
                return textValues;
            }
            // Each pair is added to the lookup dictionary, which is never cleared; Dictionary.Add
            // throws ArgumentException for a value already present, whether it is repeated in the
            // array or came from an earlier assignment.
            set {
                textValues = value;
                if (textValues != null)
                {
                    foreach (TextValueModel TV in textValues)
                    {
                        TextValuesDictionary.Add(TV.Value, TV.Text);
                    }
                }
            }
        }

        [XmlElement(ElementName = "SourceFor")]
        public DataSource SourceFor { get; set; }

        [XmlElement(ElementName = "DataTypeSet")]
        public DataType DataTypeSet { get; set; }

        [XmlElement(ElementName = "MinValue")]
        public float MinValue { get; set; }

        [XmlElement(ElementName = "MaxValue")]
        public float MaxValue { get; set; }

        [XmlIgnore]
        public ReportingType DataReportType { get; private set; }

        [XmlIgnore]
        public string NameWithUnit
        {
            // Example: Name "RPM" with MeasureUnit "rpm" gives "RPM (rpm)"; a null or empty unit
            // gives the bare name.
            get {
                string retVal;

                retVal = Name;
                if (!string.IsNullOrEmpty(MeasureUnit))
                {
                    retVal += " (" + MeasureUnit + ")";
                }

                return retVal;
            }
        }

        [XmlIgnore]
        public float Value {
            get
            {
                return _value;
            }
            // The event fires before _value is replaced, so handlers see the old value both in
            // prevVal and in dataLink.Value. Every set adds a sample, even when the value is
            // unchanged.
            set
            {
                if (value != _value && DataLinkValueChangedEv != null)
                {
                    //fire
                    DataLinkValueChangedEv.Invoke(this, _value);
                }
                
                _value = value;
                // With one writer, dropping the oldest sample once the count reaches 1200 keeps
                // the queue at 1200 after the new sample is added.
                if (historicalValues.Count >= MAX_SAMPLE_COUNT)
                {
                    //discard oldest
                    Tuple<long,float> oldestValue;
                    historicalValues.TryDequeue(out oldestValue);
                }

                if (value > historicalValueMax)
                {
                    historicalValueMax = value;
                }

                if (value < historicalValueMin)
                {
                    historicalValueMin = value;
                }

                historicalValues.Enqueue(new Tuple<long, float>(DateTime.Now.Ticks, value));
            }
        }

        [XmlIgnore]
        public float HistoricalValueMax
        {
            get {
                return this.historicalValueMax;
            }
        }

        [XmlIgnore]
        public float HistoricalValueMin
        {
            get
            {
                return historicalValueMin;
            }
        }

        [XmlIgnore]
        public ICollection<Tuple<long, float>> HistoricalValues
        {
            get {
                // Returns a snapshot list, so later samples do not change what the caller holds.
                return new List<Tuple<long, float>>(this.historicalValues.ToArray());
            }
        }

        /// <summary>
        /// Passes its own type so the base records it in ModelType.
        /// </summary>
        public DataLinkModel() : base(typeof(DataLinkModel))
        {
        }

        public DataLinkModel(ushort id) : this()
        {
            Id = id;
        }

        public void SetReportType(byte type)
        {
            // No range check; a byte outside 0 to 5 falls through to the default branches of the
            // decode and size helpers.
            DataReportType = (DataLinkModel.ReportingType)type;
        }

        /// <summary>
        /// Reads one value at off in the encoding given by DataReportType, and returns its size so
        /// the caller can advance off. BitConverter uses the machine's byte order, so on
        /// little-endian hardware UINT_2B bytes 0x10, 0x27 decode to 10000 with size 2. BOOL_1B
        /// returns the raw byte, so any nonzero byte comes back unchanged. An unknown type returns
        /// the current Value and a size of 4.
        /// </summary>
        public static float GetValFromReportArray(DataLinkModel data, byte[] payload, int off, out int size)
        {
            float retVal;
            switch (data.DataReportType)
            {
                case ReportingType.FLOAT_4B:
                    retVal = BitConverter.ToSingle(payload.ToArray(), off);
                    break;

                case ReportingType.INT_2B:
                    retVal = BitConverter.ToInt16(payload.ToArray(), off);
                    break;

                case ReportingType.UINT_2B:
                    retVal = BitConverter.ToUInt16(payload.ToArray(), off);
                    break;

                case ReportingType.INT_1B:
                    retVal = (sbyte)payload[off];
                    break;

                case ReportingType.UINT_1B:
                    retVal = payload[off];
                    break;

                case ReportingType.BOOL_1B:
                    retVal = payload[off];
                    break;

                default:
                    retVal = data.Value;
                    break;

            }

            size = GetReportSize(data);

            return retVal;
        }

        /// <summary>
        /// Byte width for each encoding; it must agree with the reads in GetValFromReportArray, and
        /// unknown types count as 4.
        /// </summary>
        public static int GetReportSize(DataLinkModel data)
        {
            int retVal;

            switch (data.DataReportType)
            {
                case ReportingType.FLOAT_4B:
                    retVal = 4;
                    break;

                case ReportingType.INT_2B:
                case ReportingType.UINT_2B:
                    retVal = 2;
                    break;

                case ReportingType.INT_1B:
                case ReportingType.UINT_1B:
                case ReportingType.BOOL_1B:
                    retVal = 1;
                    break;

                default:
                    retVal = 4;
                    break;

            }

            return retVal;
        }

        /// <summary>
        /// Equal MinValue and MaxValue (both 0 by default) turn the check off. The bounds are
        /// inclusive: with min 0 and max 100, 100 is in range and 100.1 is out.
        /// </summary>
        public bool ValueOutOfBounds()
        {

            if (MinValue != MaxValue)
            {
                if (this.Value < this.MinValue || this.Value > this.MaxValue)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The base checks null and Id. A name mismatch ignoring case and surrounding spaces only
        /// sets the report text and still returns true, while a model of another type is logged and
        /// returns false.
        /// </summary>
        public override bool GetComparisonReport(DataModel otherModel, ref string comparisonReport)
        {
            if(!base.GetComparisonReport(otherModel, ref comparisonReport))
            {
                return false;
            }
            if(otherModel is DataLinkModel dataLink)
            {
                if (!Name.ToLower().Trim().Equals(dataLink.Name.ToLower().Trim()))
                {
                    comparisonReport = "Different names. ";
                }
                return true;
            }
            else
            {
                Logger.LogError("{0}:{1}:Received model is not a data link", "DataLinkModel", "GetComparisonReport");
                comparisonReport = "Error. Received model is not a data link";
                return false;

            }
        }

        /// <summary>
        /// Returns null when there is no text table and "N/A" when there is one but the exact value
        /// is missing; no rounding is done here, unlike GetValueString.
        /// </summary>
        public string GetTextForValue(float value)
        {
            string retVal = null;

            if (TextValuesDictionary.Count > 0)
            {
                if (!TextValuesDictionary.TryGetValue(value, out retVal))
                {
                    //not in dictionary
                    retVal = VALUE_NOT_IN_DICT;
                }
            }

            return retVal;
        }

        public string GetValueString(int decimalPlaces)
        {
            string retVal;
            int roundedVal;
            // With a text table, the value is rounded to the nearest integer with midpoints away
            // from zero (2.5 gives 3, -2.5 gives -3) before the lookup.
            if (TextValues != null && TextValues.Length != 0)
            {
                //get the textual value of it
                roundedVal = (int)Math.Round(Value, MidpointRounding.AwayFromZero);
                if (!TextValuesDictionary.TryGetValue(roundedVal, out retVal))
                {
                    //not in dictionary
                    retVal = VALUE_NOT_IN_DICT;
                }

                return retVal;
            }

            switch (this.DataTypeSet)
            {
                // The value is a multiplier around 1 and the % format multiplies by 100: 1.25
                // gives "+25.0 %" and 0.75 gives "-25.0 %", because the negative sign comes from
                // the number.
                case DataType.TrimModPercent:
                    float differencePercent = Value - 1;

                    if(differencePercent < 0)
                    {
                        return differencePercent.ToString("#0.0# %");
                    }
                    else
                    {
                        return differencePercent.ToString("+#0.0# %");
                    }

                case DataType.Percent:
                    // Example: 0.5 gives "50.0 %".
                    return Value.ToString("#0.0# %");

                case DataType.ADCRaw:
                    // ADCRaw and the default both use fixed-point; with decimalPlaces 2, 3.14159
                    // gives "3.14".
                    return Value.ToString("F" + decimalPlaces.ToString());

                default:
                    return Value.ToString("F" + decimalPlaces.ToString());
            }
        }

        public override string ToString()
        {
            return "DataLinkModel:" + "\n" +
                "ID:" + Id + "\n" +
                "Name:" + Name + "\n" +
                "MeasureUnit:" + MeasureUnit;
        }

        /// <summary>
        /// A null or non-DataLinkModel argument throws "Different types". The base Id check runs
        /// before the name check, and a name that differs after ignoring case and trimming throws.
        /// Only the measurement units are taken from the other model, and only when this model has
        /// none.
        /// </summary>
        public override void MergeWith(DataModel model)
        {
            if(model is DataLinkModel DLModel)
            {
                base.MergeWith(DLModel);
                if (!this.Name.ToLower().Trim().Equals(DLModel.Name.ToLower().Trim()))
                {
                    throw new Exception("Different names.");
                }
                if (this.MeasurementUnits == null || this.MeasurementUnits.Length == 0)
                {
                    this.MeasurementUnits = DLModel.MeasurementUnits ?? this.MeasurementUnits;
                }
            }
            else
            {
                throw new Exception("Different types.");
            }
        }
    }
}
