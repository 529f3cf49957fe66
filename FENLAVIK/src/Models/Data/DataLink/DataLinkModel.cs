/*
 * Holds the XML-configured settings of one data link (key, feedback rules, measurement units, text
 * values, data type and bounds) together with its live value and a bounded sample history. New
 * samples go through SetValue, which appends to both the observable historicalValues and the
 * onScreenSeekData buffer and updates Value. While a seek is active (SeekStarted or SeekFromTail,
 * then SeekEnded), historicalValues shows only a prefix of onScreenSeekData and incoming samples
 * wait in offScreenSeekData; SeekEnded merges them and restores the full view. GetValueString
 * formats Value from the text-value table or by data type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using FENLAVIK.Models.Data.Comparison;
using FENLAVIK.Models.Data.DataLink.Feedbacks;
using FENLAVIK.Models.MeasurementUnits;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.Models.Data.DataLink
{
    [XmlRoot(ElementName = "DataLinkModel")]
    public class DataLinkModel : DataModel, ISeekableDataModel
    {
        #region DataLink properties

        [XmlElement("DataKey")]
        public DataLinkKey DataKey { get; set; }

        [XmlArray("Feedbacks"),
         XmlArrayItem(typeof(Default)),
         XmlArrayItem(typeof(Ok)),
         XmlArrayItem(typeof(Warning)),
         XmlArrayItem(typeof(Alarm))]
        public Feedback[] Feedbacks { get; set; }

        [XmlIgnore]
        private MeasurementUnit[] measurementUnits = new MeasurementUnit[0];

        [XmlArray(ElementName = "MeasurementUnitTypes"),
         XmlArrayItem(Type = typeof(Raw)),
         XmlArrayItem(Type = typeof(Volt)),
         XmlArrayItem(Type = typeof(Ohm)),
         XmlArrayItem(Type = typeof(KPa)),
         XmlArrayItem(Type = typeof(PSI)),
         XmlArrayItem(Type = typeof(Celsius)),
         XmlArrayItem(Type = typeof(Fahrenheit))
        ]
        public MeasurementUnit[] MeasurementUnits
        {
            get => measurementUnits;
            set
            {
                // A null assignment is ignored, keeping the previous units and derived flags.
                if (value != null)
                {
                    measurementUnits = value;
                    // The flags are rebuilt from scratch on each assignment by OR-ing every unit's
                    // type, and the four booleans below are derived from the result; for Volt and
                    // kPa units, IsAnalogReading and IsPressureReading become true and the other
                    // two false.
                    MeasurementUnitTypes = MeasurementUnitType.Unknown;
                    foreach (var measurementUnitType in value)
                        MeasurementUnitTypes |= measurementUnitType.MeasurementUnitType;

                    IsAnalogReading = MeasurementUnitTypes
                        .HasFlag(MeasurementUnitType.Volt);
                    IsAnalogTemperatureReading = MeasurementUnitTypes
                        .HasFlag(MeasurementUnitType.Ohm);
                    IsPressureReading = MeasurementUnitTypes
                        .HasFlag(MeasurementUnitType.kPa);
                    IsTemperatureReading = MeasurementUnitTypes
                        .HasFlag(MeasurementUnitType.Celsius);
                }
            }
        }

        /// <summary>
        /// Written only by the MeasurementUnits setter and not serialized.
        /// </summary>
        [XmlIgnore]
        public MeasurementUnitType MeasurementUnitTypes { get; private set; }

        [XmlIgnore]
        public bool IsAnalogTemperatureReading { get; private set; }

        [XmlIgnore]
        public bool IsAnalogReading { get; private set; }

        [XmlIgnore]
        public bool IsPressureReading { get; private set; }

        [XmlIgnore]
        public bool IsTemperatureReading { get; private set; }

        [XmlElement(ElementName = "measureUnit")]
        public string MeasureUnit { get; set; }

        [XmlIgnore]
        public string NameWithUnit
        {
            get
            {
                // For Name "Boost" and MeasureUnit "kPa" this yields "Boost (kPa)"; a null or
                // empty unit leaves the plain name.
                string nameUnit = Name;
                if (!string.IsNullOrEmpty(MeasureUnit))
                    nameUnit = nameUnit + " (" + MeasureUnit + ")";
                return nameUnit;
            }
        }

        [XmlElement(ElementName = "StandardLogging")]
        public bool StandardLogging { get; set; }

        private readonly string VALUE_NOT_IN_DICT = "N/A";

        /**
        * *This collection is only for searching in the text values without parsing the list every time.
        * The object type that have [XmlArray(ElementName = "TextValues")] already serializes the list when saving this class.
        */
        [XmlIgnore]
        private Dictionary<float, string> TextValuesDictionary { get; set; } = new Dictionary<float, string>();

        [XmlArray(ElementName = "TextValues")]
        public TextValueModel[] TextValues
        {
            get => textValues;
            set
            {
                // The dictionary mirrors the array for lookups; Dictionary.Add throws
                // ArgumentException if two entries share the same Value, and a null array adds
                // nothing.
                textValues = value;

                // Add elements to dictionary
                if (textValues != null)
                    foreach (var textValueModel in textValues)
                        TextValuesDictionary.Add(textValueModel.Value, textValueModel.Text);
            }
        }

        [XmlElement(ElementName = "DataTypeSet")]
        public DataType DataTypeSet { get; set; }

        [XmlElement(ElementName = "MinValue")]
        public float MinValue { get; set; }

        [XmlElement(ElementName = "MaxValue")]
        public float MaxValue { get; set; }
        #endregion

        #region DataModel properties

        [XmlIgnore]
        private float _value;

        /// <summary>
        /// The public setter discards assignments; Value changes only through setValue, which
        /// passes it to SetProperty with the Value property name.
        /// </summary>
        [XmlIgnore]
        public float Value
        {
            get => _value;
            set
            {
                // Fail to set value
            }
        }

        [XmlIgnore]
        private ObservableRangeCollection<DataLinkModelValue> historicalValues =
            new ObservableRangeCollection<DataLinkModelValue>();

        /// <summary>
        /// Observable list of the samples currently shown; outside a seek it matches
        /// onScreenSeekData, during a seek it holds the prefix up to the seek position.
        /// </summary>
        [XmlIgnore]
        public ObservableRangeCollection<DataLinkModelValue> HistoricalValues
        {
            get => historicalValues;
        }

        [XmlIgnore]
        protected override IDataModelComparator DataModelComparator { get; set; }
        #endregion

        #region hidden properties
        [XmlIgnore]
        private TextValueModel[] textValues;

        /// <summary>
        /// Caps the sample count of historicalValues, onScreenSeekData and offScreenSeekData.
        /// </summary>
        [XmlIgnore]
        public const int MAX_SAMPLE_COUNT = 1200;
        #endregion

        public DataLinkModel()
        {
            // Each instance compares itself through a comparator bound to this model.
            DataModelComparator = new DataLinkModelComparator(this);
        }

        public override ushort GetHash() => 0;

        public bool ValueOutOfBounds()
        {
            // Equal bounds, including 0 and 0, mean no range is configured, so the value is never
            // out of bounds; otherwise both limits are inclusive.
            if (MinValue != MaxValue)
            {
                if (Value < MinValue || Value > MaxValue)
                    return true;
            }
            return false;
        }

        public string GetTextForValue(float value)
        {
            string text = null;
            // Returns null when no text values are loaded, the mapped text when value is a key,
            // and the fallback text otherwise.
            if (TextValuesDictionary.Count > 0 && !TextValuesDictionary.TryGetValue(value, out text))
                text = VALUE_NOT_IN_DICT;
            return text;
        }

        public string GetValueString(int decimalPlaces)
        {
            if (TextValues != null && TextValues.Length > 0)
            {
                string text;
                // Text values are looked up by Value rounded to an integer with halves away from
                // zero: 2.5 looks up key 3 and -2.5 key -3, so keys that are not whole numbers
                // never match here.
                int indexInt = (int)Math.Round(Value, MidpointRounding.AwayFromZero);
                if (TextValuesDictionary.TryGetValue(indexInt, out text))
                    return text;
                else
                    return VALUE_NOT_IN_DICT;
            }
            else
            {
                switch (DataTypeSet)
                {
                    case DataType.TrimModPercent:
                        {
                            // Value is shown as its signed offset from 1 as a percentage: 1.05
                            // gives "+5.0 %" and 0.9 gives "-10.0 %", because the % format
                            // multiplies by 100.
                            var trim = Value - 1f;
                            if (trim < 0)
                                return trim.ToString("#0.0# %");
                            else
                                return trim.ToString("+#0.0# %");
                        }

                    case DataType.Percent:
                        return Value.ToString("#0.0# %");

                    case DataType.Normal:
                    case DataType.ADCRaw:
                    default:
                        // Fixed-point with the requested digits: 3.14159 with 2 places gives
                        // "3.14".
                        return Value.ToString("F" + decimalPlaces.ToString());
                }
            }
        }

        public override string ToString()
        {
            return "DataLinkModel:" + "\nID:" + Id.ToString() + "\nName:" +
                Name + "\nMeasureUnit:" + MeasureUnit;
        }

        public override void Store() { }
        public override void Save() { }

        /// <summary>
        /// Double dispatch: this call binds to the visitor's DataLinkModel overload.
        /// </summary>
        public override T Accept<T>(IDataModelVisitor<T> visitor) => visitor.Visit(this);

        /// <summary>
        /// Full sample buffer that seeking indexes into.
        /// </summary>
        [XmlIgnore]
        private LinkedList<DataLinkModelValue> onScreenSeekData = new LinkedList<DataLinkModelValue>();

        /// <summary>
        /// Samples that arrive while a seek is active, held until SeekEnded.
        /// </summary>
        [XmlIgnore]
        private LinkedList<DataLinkModelValue> offScreenSeekData = new LinkedList<DataLinkModelValue>();

        private void SeekHistogramDataFromTail(int indexFromTail)
        {
            // seekStart is the index in onScreenSeekData of the last sample to show; with 10
            // buffered samples and indexFromTail 3 it is 6, so samples 0..6 are shown.
            var seekStart = onScreenSeekData.Count - indexFromTail - 1;
            if (seekStart < 0) // wait for more or reached beginning
            {
                // Empty histogram
                historicalValues.Clear();
                setValue(0);
            }
            else if (seekStart == historicalValues.Count - 1)
            {
                // No need to change
            }
            else if (seekStart < historicalValues.Count - 1)
            {
                // remove trailing values
                historicalValues.RemoveFrom(seekStart + 1);
                // Shrinking: entries past seekStart are dropped and Value becomes the sample now
                // at the end.
                setValue(historicalValues.ElementAt(seekStart).Value);
            }
            else if (seekStart > historicalValues.Count - 1)
            {
                // Growing: with 4 shown samples and seekStart 6, Skip(4).Take(3) appends samples
                // 4, 5 and 6; toAdd is never empty here, since seekStart lies past the shown end
                // and inside the buffer.
                var toAdd = onScreenSeekData.Skip(historicalValues.Count)
                    .Take(seekStart - (historicalValues.Count - 1))
                    .ToArray();
                historicalValues.AddRange(toAdd);
                setValue(toAdd.Last().Value);
            }
        }

        public void SeekFromTail(int indexFromTail)
        {
            // Marking the seek first makes SetValue divert new samples to offScreenSeekData, so
            // they do not shift the positions being viewed.
            SeekStarted();
            SeekHistogramDataFromTail(indexFromTail);
        }

        public bool CanSeekFromTail(int indexFromTail)
        {
            // Uses the same seekStart test as the seek itself: indexFromTail must point at a
            // buffered sample.
            return onScreenSeekData.Count - indexFromTail - 1 >= 0;
        }

        [XmlIgnore]
        private bool seekStarted = false;

        public void SeekStarted()
        {
            // Until SeekEnded is called, every incoming sample is kept off screen.
            seekStarted = true;
        }

        public void SeekEnded()
        {
            // add off screen values to the end
            foreach (var data in offScreenSeekData.ToArray())
                onScreenSeekData.AddLast(data);

            // The merged samples may exceed the cap; the oldest are dropped from the front.
            while (onScreenSeekData.Count > MAX_SAMPLE_COUNT)
                onScreenSeekData.RemoveFirst();

            offScreenSeekData.Clear();

            // update histogram
            historicalValues.Clear();
            // Rebuilding from an empty list with offset 0 takes the growing branch and shows the
            // whole buffer, or resets Value to 0 if the buffer is empty.
            SeekHistogramDataFromTail(0);

            // Cleared last, so samples return to the live path only after the view is rebuilt.
            seekStarted = false;
        }

        private void setValue(float value)
        {
            // Sets the field and raises change notification through the base SetProperty.
            SetProperty(ref _value, value, nameof(Value));
        }

        public void LoadValues(LinkedList<DataLinkModelValue> values)
        {
            // Replaces the whole history with the given samples; Value keeps its previous value
            // when values is empty.
            onScreenSeekData.Clear();
            foreach (var v in values) onScreenSeekData.AddLast(v);
            historicalValues.Clear();
            historicalValues.AddRange(values);
            if (values.Count > 0)
                setValue(values.Last().Value);
        }

        public void SetValue(DateTime time, float value)
        {
            // During a seek the view is frozen; only the newest MAX_SAMPLE_COUNT off-screen
            // samples survive.
            if (seekStarted)
            {
                offScreenSeekData.AddLast(new DataLinkModelValue(time.Ticks, value));
                if (offScreenSeekData.Count > MAX_SAMPLE_COUNT)
                    offScreenSeekData.RemoveFirst();
            }
            else
            {
                // At the cap the oldest sample is dropped from both lists together, keeping
                // historicalValues and onScreenSeekData the same length and in step.
                if (historicalValues.Count >= MAX_SAMPLE_COUNT)
                {
                    // Still need to Remove from list because we are using its reference
                    // for source of items for ObservableCollection
                    historicalValues.RemoveAt(0);
                    onScreenSeekData.RemoveFirst();
                }
                var point = new DataLinkModelValue(time.Ticks, value);

                historicalValues.Add(point);
                // The buffer gets its own DataLinkModelValue with the same time and value as the
                // one added to historicalValues.
                onScreenSeekData.AddLast(new DataLinkModelValue(time.Ticks, value));

                setValue(value);
            }
        }
    }
}
