/*
 * Holds one lookup table: an X axis (Input0, Cols values), a Y axis (Input1, Rows values, used
 * only when Rows > 1) and a row-major Output grid of Rows*Cols values, with a Tuned flag per cell.
 * Setting Cols or Rows resizes the arrays, and any edit to the three data arrays marks the model
 * Dirty. Save and Store send only dirty values as entity requests. Serialize and Deserialize
 * exchange the whole table as a byte stream, and GetHash computes a CRC over the same three parts.
 * Changes on the linked data values drive CalculateCurrentPosition, which finds the live operating
 * point as fractional axis indices and raises CurrentPositionChanged.
 */
using FENLAVIK.Comms;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Models.Data.Comparison;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Mathematics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace FENLAVIK.Models.Data.Table
{
    public class TableModel : DataModel
    {
        /// <summary>
        /// Ids that IsFuelingTable compares against Id.
        /// </summary>
        [XmlIgnore]
        public static readonly ushort[] TABLE_FUELING_TABLE_IDS = new ushort[] {
            0x1100, 0x1101, 0x1102, 0x111c, 0x111d
        };

        [XmlIgnore]
        public static readonly ushort[] TABLE_IGNITION_TABLE_IDS = new ushort[] {
            4100, 4101, 4110, 4111
        };

        private ushort cols;
        private ushort rows;

        private DataLinkModel input0DataLink;
        private DataLinkModel input1DataLink;
        private DataLinkModel outputDataLink;

        [XmlElement(ElementName = "enabled")]
        public bool Enabled { get; set; }

        [XmlElement(ElementName = "type")]
        public TableType Type { get; set; }

        [XmlElement(ElementName = "function")]
        public TableFunction Function { get; set; }

        /// <summary>
        /// Setting Cols resizes Input0 to Cols and Output/Tuned to Cols*Rows, using whatever Rows
        /// holds at that moment. During an XML load, cols is read before rows, so the grid gets its
        /// final size only once rows is set. The ushort product is computed as int, so 300 x 300
        /// gives 90000 without wrapping.
        /// </summary>
        [XmlElement(ElementName = "cols")]
        public ushort Cols
        {
            get
            {
                return cols;
            }
            set
            {
                cols = value;
                Input0.Resize(Cols);
                Output.Resize(Cols * Rows);
                Tuned.Resize(Cols * Rows);
            }
        }

        [XmlElement(ElementName = "rows")]
        public ushort Rows
        {
            get
            {
                return rows;
            }

            set
            {
                rows = value;
                Input1.Resize(Rows);
                Output.Resize(Cols * Rows);
                Tuned.Resize(Cols * Rows);
            }
        }

        [XmlElement(ElementName = "incVal")]
        public float IncrementValue { get; set; } = 0.1f;


        #region Serialized DataLink Ids
        /// <summary>
        /// Resolved into DataLinkModel instances by ConnectLinks through GetDataLink.
        /// </summary>
        [XmlElement(ElementName = "input_0_LinkId")]
        public ushort Input0LinkId { get; set; }
        [XmlElement(ElementName = "input_1_LinkId")]
        public ushort Input1LinkId { get; set; }
        [XmlElement(ElementName = "output_LinkId")]
        public ushort OutputLinkId { get; set; }
        #endregion

        #region Serialized Names
        [XmlElement(ElementName = "input_0_name")]
        public string Input0Name { get; set; }
        [XmlElement(ElementName = "input_1_name")]
        public string Input1Name { get; set; }
        [XmlElement(ElementName = "output_name")]
        public string OutputName { get; set; }
        #endregion

        #region Serialized Values -> No need to communicate these
        /// <summary>
        /// Input0 is the live array; the lowercase input0 property exists for XmlSerializer and
        /// converts to and from a plain float[]. Its setter copies into the existing instance, so
        /// the ArrayValuesChanged subscription made in the constructor stays attached.
        /// </summary>
        [XmlIgnore]
        public ObservableArray<float> Input0 { get; private set; }
        [XmlArray(ElementName = "input_0")]
        public float[] input0
        {
            get { return Input0.ToArray(); }
            set { Input0.CopyFrom(value); }
        }

        [XmlIgnore]
        public ObservableArray<float> Input1 { get; private set; }
        [XmlArray(ElementName = "input_1")]
        public float[] input1
        {
            get { return Input1.ToArray(); }
            set { Input1.CopyFrom(value); }
        }

        [XmlIgnore]
        public ObservableArray<float> Output { get; private set; }
        [XmlArray(ElementName = "output")]
        public float[] output
        {
            get { return Output.ToArray(); }
            set { Output.CopyFrom(value); }
        }

        /// <summary>
        /// Same row-major Rows*Cols layout as Output. Cells flagged true are left alone by
        /// InterpolateRow and InterpolateCols. Tuned is not serialized and is not subscribed for
        /// Dirty.
        /// </summary>
        [XmlIgnore]
        public ObservableArray<bool> Tuned { get; private set; }
        #endregion

        [XmlElement(ElementName = "defaultValue")]
        public float DefaultValue { get; set; }

        [XmlElement(nameof(DataKey))]
        public TableKey DataKey { get; set; }

        #region File Load specific
        /// <summary>
        /// Bytes per float in Serialize, GetHash and DeserializeStream; this matches the 4 bytes
        /// from BitConverter.GetBytes(float).
        /// </summary>
        [XmlIgnore]
        public const int ELEM_SIZE = 4;
        #endregion

        /// <summary>
        /// Unhooks the old link before SetProperty replaces it, and hooks the new one only when
        /// SetProperty returns true. Assigning the same link again therefore neither unhooks it nor
        /// adds a second handler.
        /// </summary>
        [XmlIgnore]
        public DataLinkModel Input0DataLink
        {
            get { return input0DataLink; }
            private set {
                if(input0DataLink != null && input0DataLink != value) input0DataLink.PropertyChanged -= DataLink_PropertyChanged;

                if(SetProperty(ref input0DataLink, value)) {
                    if(input0DataLink != null) input0DataLink.PropertyChanged += new PropertyValueChangedEventHandler(DataLink_PropertyChanged);
                }
            }
        }

        [XmlIgnore]
        public DataLinkModel Input1DataLink
        {
            get { return input1DataLink; }
            set
            {
                if (input1DataLink != null && input1DataLink != value) input1DataLink.PropertyChanged -= DataLink_PropertyChanged;

                if (SetProperty(ref input1DataLink, value))
                {
                    if (input1DataLink != null) input1DataLink.PropertyChanged += new PropertyValueChangedEventHandler(DataLink_PropertyChanged);
                }
            }
        }

        [XmlIgnore]
        public DataLinkModel OutputDataLink
        {
            get { return outputDataLink; }
            set
            {
                if (outputDataLink != null && outputDataLink != value) outputDataLink.PropertyChanged -= DataLink_PropertyChanged;

                if (SetProperty(ref outputDataLink, value))
                {
                    if (outputDataLink != null) outputDataLink.PropertyChanged += new PropertyValueChangedEventHandler(DataLink_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Fractional positions in axis-index units, e.g. 1.5 is halfway between breakpoints 1 and
        /// 2; the Int variants hold the rounded cell.
        /// </summary>
        [XmlIgnore]
        public float CurrPositionX { get; set; }
        [XmlIgnore]
        public float CurrPositionY { get; set; }
        [XmlIgnore]
        public int CurrPositionXInt { get; private set; }
        [XmlIgnore]
        public int CurrPositionYInt { get; private set; }

        [XmlIgnore]
        public bool AutotuneTarget;

        [XmlIgnore]
        protected override IDataModelComparator DataModelComparator { get; set; }

        public event EventHandler CurrentPositionChanged;

        /// <summary>
        /// All arrays start empty and get their sizes from the Cols/Rows setters, which need them
        /// to exist already.
        /// </summary>
        public TableModel()
        {
            Input0 = new ObservableArray<float>(0);
            Input1 = new ObservableArray<float>(0);
            Output = new ObservableArray<float>(0);
            Tuned = new ObservableArray<bool>(0);

            // For change notification on dirty output cells
            Input0.ArrayValuesChanged += ArrayValuesChanged;
            Input1.ArrayValuesChanged += ArrayValuesChanged;
            Output.ArrayValuesChanged += ArrayValuesChanged;

            // The comparator is given this model at construction.
            DataModelComparator = new TableModelComparator(this);
        }

        /// <summary>
        /// Any value change in Input0, Input1 or Output marks the model dirty; both Deserialize
        /// paths clear it again after loading device data.
        /// </summary>
        private void ArrayValuesChanged(object sender, ArrayValuesChangedEventArgs<float> e) {
            Dirty = true;
        }

        /// <summary>
        /// Identical to Save except that true is passed as the store flag to the closing request
        /// and to OnPersisted.
        /// </summary>
        public override void Store()
        {
            SendMessages(CreateMessageSaveFrames(true));
            OnPersisted(true);
        }

        public override void Save()
        {
            SendMessages(CreateMessageSaveFrames(false));
            OnPersisted(false);
        }

        /// <summary>
        /// Builds one single-value page per dirty element, in the order Output, Input1 (only when
        /// Rows &gt; 1), then Input0, and ends with a request carrying the store flag. For example,
        /// dirty output cells 5 and 7 give offsets [5, 7] and pages [[v5], [v7]]. offsets and pages
        /// are cleared before each new element type. Without a ProtocolService the creator is null,
        /// every append is skipped and null is returned.
        /// </summary>
        private List<EntityMessageRequest> CreateMessageSaveFrames(bool store)
        {
            var creator = ProtocolService?.CreateEntityRequestCreator();

            List<int> offsets = new List<int>();
            List<float[]> pages = new List<float[]>();

            var dirtyOutput = Output.GetDirtyValues();
            if(dirtyOutput.Count > 0) {
                foreach(var output in dirtyOutput) {
                    offsets.Add(output.Item1);
                    pages.Add(new float[] { output.Item2 });
                }
                creator?.AppendRequests(this, false, true, false, ElementType.OUTPUT, offsets, pages);
            }

            if(Rows > 1) {
                offsets.Clear();
                pages.Clear();

                var dirtyInput1 = Input1.GetDirtyValues();
                if(dirtyInput1.Count > 0) {
                    foreach(var input1 in dirtyInput1) {
                        offsets.Add(input1.Item1);
                        pages.Add(new float[] { input1.Item2 });
                    }
                    creator?.AppendRequests(this, false, true, false, ElementType.INPUT_1, offsets, pages);
                }
            }

            offsets.Clear();
            pages.Clear();
            var dirtyInput0 = Input0.GetDirtyValues();
            if(dirtyInput0.Count > 0) {
                foreach(var input0 in dirtyInput0) {
                    offsets.Add(input0.Item1);
                    pages.Add(new float[] { input0.Item2 });
                }
                creator?.AppendRequests(this, false, true, false, ElementType.INPUT_0, offsets, pages);
            }

            creator?.AppendRequests(this, false, false, store);

            return creator?.GetRequests(true);
        }

        /// <summary>
        /// Only Value changes move the operating point; other property changes on a link are
        /// ignored.
        /// </summary>
        private void DataLink_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(DataLinkModel.Value)))
            {
                CalculateCurrentPosition();
            }
        }

        /// <summary>
        /// Sum of the X and Y distances from the rounded cell, times 100. For example, (2.3, 1.6)
        /// rounds to (2, 2), giving (0.3 + 0.4) * 100 = 70. Each distance is at most 0.5, so the
        /// result stays between 0 and 100.
        /// </summary>
        public float GetCurrentPositionOffsetFromCellCenter()
        {
            double dx = Math.Abs(CurrPositionX - CurrPositionXInt);
            double dy = Math.Abs(CurrPositionY - CurrPositionYInt);
            return (float)((dx + dy) * 100.0);
        }

        /// <summary>
        /// Finds the first breakpoint above currValue and interpolates from the breakpoint before
        /// it. For axis [0, 10, 20] and value 15: i=1 fails, i=2 gives diff 10 and pos = 1 + 5/10 =
        /// 1.5. A value at or above the last breakpoint keeps pos at numElems-1. A value below
        /// axis[0] yields a negative pos at i=1, e.g. -5 gives -0.5, which is clamped to 0.
        /// </summary>
        private float CalculateAxisPositionAscending(ObservableArray<float> axis, int numElems, float currValue)
        {
            float pos = numElems - 1;

            for (int i = 1; i < numElems; i++)
            {
                if (currValue < axis[i])
                {
                    float diff = axis[i] - axis[i - 1];
                    pos = i - 1 + (1.0f * (currValue - axis[i - 1]) / diff);
                    break;
                }
            }

            // Axis values do not limit the engine control entity.
            // We limit it here to match the Tune
            pos = pos < 0 ? 0 : pos;
            pos = pos >= numElems ? numElems - 1 : pos;
            return pos;
        }

        /// <summary>
        /// Mirror of the ascending search for axes that fall. For axis [100, 50, 0] and value 75:
        /// i=1 matches, diff is 50 and pos = 0 + 25/50 = 0.5.
        /// </summary>
        private float CalculateAxisPositionDescending(ObservableArray<float> axis, int numElems, float currValue)
        {
            float pos = numElems - 1;

            for (int i = 1; i < numElems; i++)
            {
                if (currValue > axis[i])
                {
                    float diff = axis[i - 1] - axis[i];
                    pos = i - 1 + (1.0f * (axis[i - 1] - currValue) / diff);
                    break;
                }
            }

            // Axis values do not limit the engine control entity.
            // We limit it here to match the tune
            pos = pos < 0 ? 0 : pos;
            pos = pos >= numElems ? numElems - 1 : pos;
            return pos;
        }

        /// <summary>
        /// Reads both link values, so ConnectLinks must have set Input0DataLink and Input1DataLink,
        /// and both axes must be populated. Each axis picks its search by comparing its first and
        /// last breakpoint.
        /// </summary>
        private void CalculateCurrentPosition()
        {
            // Only support positions for 3D tables (2 inputs)
            if (Rows == 1)
            {
                return;
            }

            float posX;
            float posY;

            float currValue0 = Input0DataLink.Value;
            float currValue1 = Input1DataLink.Value;

            // An axis whose first and last values are equal is searched as descending.
            if (Input0[0] < Input0[Cols - 1])
            {
                posX = CalculateAxisPositionAscending(Input0, Cols, currValue0);
            }
            else
            {
                posX = CalculateAxisPositionDescending(Input0, Cols, currValue0);
            }

            if (Input1[0] < Input1[Rows - 1])
            {
                posY = CalculateAxisPositionAscending(Input1, Rows, currValue1);
            }
            else
            {
                posY = CalculateAxisPositionDescending(Input1, Rows, currValue1);
            }

            // AwayFromZero rounds 1.5 to 2 rather than to the even 2 or 0 that banker's rounding
            // could give, so a point exactly between cells goes to the higher index.
            int roundedXPos = (int)Math.Round(posX, System.MidpointRounding.AwayFromZero);
            int roundedYPos = (int)Math.Round(posY, System.MidpointRounding.AwayFromZero);

            // The event fires only when one of the four stored values actually changes, so
            // repeated identical link values stay silent.
            if (posX != CurrPositionX || posY != CurrPositionY ||
                 roundedXPos != CurrPositionXInt || roundedYPos != CurrPositionYInt)
            {
                CurrPositionX = posX;
                CurrPositionXInt = roundedXPos;
                CurrPositionY = posY;
                CurrPositionYInt = roundedYPos;

                CurrentPositionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The input 0 and output links are required, and the input 1 link is required only when
        /// Rows &gt; 1. Each missing link throws ArgumentException with the table id. Links
        /// assigned before a later throw stay assigned; for example, a missing output link leaves
        /// Input0DataLink set.
        /// </summary>
        public void ConnectLinks(DeviceDataModel deviceDataModel)
        {
            var input0Link = deviceDataModel.GetDataLink(Input0LinkId);
            if (input0Link == null)
            {
                throw new ArgumentException("Table id " + Id + ". No data id specified for input 0");
            }
            Input0DataLink = input0Link;

            var outputLink = deviceDataModel.GetDataLink(OutputLinkId);
            if (outputLink == null)
            {
                throw new ArgumentException("Table id " + Id + ". No data id specified for output");
            }
            OutputDataLink = outputLink;

            // Input 1 is optional. 2D tables do not have it
            if (Rows > 1)
            {
                var input1Link = deviceDataModel.GetDataLink(Input1LinkId);
                if (input1Link == null)
                {
                    throw new ArgumentException("Table id " + Id + ". No data id specified for input 1");
                }
                Input1DataLink = input1Link;
            }
        }

        /// <summary>
        /// Input0 and Output are replaced only when data matches their current length, and a
        /// mismatch is dropped without notice. Input1 is copied with no length check, and any other
        /// element type is ignored.
        /// </summary>
        public void SetTableElement(ElementType type, float[] data)
        {                    
            switch (type)
            {
                case ElementType.INPUT_0:
                    if(data.Length == Cols)
                    {
                        Input0.CopyFrom(data);
                    }
                    break;
                case ElementType.INPUT_1:
                    Input1.CopyFrom(data);
                    break;
                case ElementType.OUTPUT:
                    if(data.Length == (Cols * Rows))
                    {
                        Output.CopyFrom(data);
                    }
                    break;
            }
        }

        public bool IsFuelingTable()
        {
            return TABLE_FUELING_TABLE_IDS.Contains(Id);
        }

        public bool IsIgnitionTable()
        {
            return TABLE_IGNITION_TABLE_IDS.Contains(Id);
        }

        /// <summary>
        /// Row-major index; in a 10-column table, row 2, col 3 reads Output[23].
        /// </summary>
        public float GetOutputValue(int row, int col)
        {
            return Output[(row * Cols) + col];
        }

        /// <summary>
        /// Fills the values strictly between the two indices with evenly spaced values and keeps
        /// both endpoints. With arr[0]=0 and arr[4]=8 the step is 2, so arr[1..3] become 2, 4, 6.
        /// Adjacent or reversed indices change nothing.
        /// </summary>
        private void LinearInterpolate(ObservableArray<float> arr, int startIdx, int stopIdx)
        {
            if (startIdx >= stopIdx || 
                (stopIdx - startIdx) == 1)
            {
                return;
            }

            float step = (arr[stopIdx] - arr[startIdx]) / Math.Abs(stopIdx - startIdx);
            for (int i = startIdx + 1; i < stopIdx; ++i)
            {
                arr[i] = arr[i - 1] + step;
            }
        }

        public void LinearInterpolateInput1(int startIdx, int stopIdx)
        {
            LinearInterpolate(this.Input1, startIdx, stopIdx);
        }

        public void LinearInterpolateInput0(int startIdx, int stopIdx)
        {
            LinearInterpolate(this.Input0, startIdx, stopIdx);
        }

        /// <summary>
        /// Recomputes the row's cells from startIdx up to, but not including, stopIdx. Cells are
        /// weighted by X-axis distance, not cell count, and Tuned cells are skipped. For Input0
        /// [1000, 1500, 3000] with start 0 and stop 2, totalRange is 2000 and cell 1 gets step 500.
        /// An axis span of zero returns with no change.
        /// </summary>
        public void InterpolateRow(int rowIdx, int startIdx, int stopIdx)
        {
            float startCellVal = Output[(rowIdx * Cols) + startIdx];
            float stopCellVal = Output[(rowIdx * Cols) + stopIdx];

            float totalRange = Math.Abs(Input0[stopIdx] - Input0[startIdx]);
            int numCells = stopIdx - startIdx;

            if (totalRange == 0)
            {
                return;
            }

            for (int j = 0; j < numCells; ++j)
            {
                if(!Tuned[(rowIdx * Cols) + j + startIdx])
                {
                    float step = Math.Abs(Input0[j + startIdx] - Input0[startIdx]);
                    Output[(rowIdx * Cols) + j + startIdx] = FENLAVIK.Util.Mathematics.Utils.Interpolate(startCellVal, stopCellVal, step, totalRange);
                }
            }
        }

        /// <summary>
        /// Column counterpart of InterpolateRow. It walks rows startIdx..stopIdx-1 at index
        /// row*Cols + colIdx and weights by Y-axis distance.
        /// </summary>
        public void InterpolateCols(int colIdx, int startIdx, int stopIdx)
        {
            float startCellVal = Output[(startIdx * Cols) + colIdx];
            float stopCellVal = Output[(stopIdx * Cols) + colIdx];

            float totalRange = Math.Abs(Input1[stopIdx] - Input1[startIdx]);
            int numCells = stopIdx - startIdx;

            if (totalRange == 0)
            {
                return;
            }

            for (int j = 0; j < numCells; ++j)
            {
                if(!Tuned[((startIdx + j) * Cols) + colIdx])
                {
                    float step = Math.Abs(Input1[j + startIdx] - Input1[startIdx]);
                    Output[((startIdx + j) * Cols) + colIdx] = FENLAVIK.Util.Mathematics.Utils.Interpolate(startCellVal, stopCellVal, step, totalRange);
                }
            }
        }

        /// <summary>
        /// Takes a CRC of each part separately: the Y axis (0 for a table with one row), the X axis
        /// and the outputs, each as 4-byte floats in the machine's byte order. It then takes a CRC
        /// over the three CRCs packed as 2-byte values. The buffer is reused through Array.Resize,
        /// and each part overwrites all of the resized bytes, so nothing left from the previous
        /// part is hashed.
        /// </summary>
        public override ushort GetHash()
        {
            var outputStream = new byte[0];

            ushort crc_input1 = 0x0;
            if (Rows > 1) {
                Array.Resize(ref outputStream, Rows * ELEM_SIZE);
                for (int i = 0; i < Rows; i++) {
                    Array.Copy(BitConverter.GetBytes(Input1[i]), 0, outputStream, i * ELEM_SIZE, ELEM_SIZE);
                }
                crc_input1 = MessageFrame.ComputeCrc(outputStream);
            }

            Array.Resize(ref outputStream, Cols * ELEM_SIZE);
            for (int i = 0; i < Cols; i++) {
                Array.Copy(BitConverter.GetBytes(Input0[i]), 0, outputStream, i * ELEM_SIZE, ELEM_SIZE);
            }
            ushort crc_input0 = MessageFrame.ComputeCrc(outputStream);

            Array.Resize(ref outputStream, Rows * Cols * ELEM_SIZE);
            for (int row = 0; row < Rows; row++) {
                for (int col = 0; col < Cols; col++) {
                    Array.Copy(BitConverter.GetBytes(Output[row * Cols + col]), 0, outputStream, (row * Cols + col) * ELEM_SIZE, ELEM_SIZE);
                }
            }
            ushort crc_output = MessageFrame.ComputeCrc(outputStream);

            Array.Resize(ref outputStream, 3 * sizeof(ushort));
            Array.Copy(BitConverter.GetBytes(crc_input0), 0, outputStream, 0 * sizeof(ushort), sizeof(ushort));
            Array.Copy(BitConverter.GetBytes(crc_input1), 0, outputStream, 1 * sizeof(ushort), sizeof(ushort));
            Array.Copy(BitConverter.GetBytes(crc_output), 0, outputStream, 2 * sizeof(ushort), sizeof(ushort));
            return MessageFrame.ComputeCrc(outputStream);
        }

        /// <summary>
        /// Layout: Type, Enabled (0 or 1), Rows and Cols as one byte each, then the Y axis if Rows
        /// &gt; 1, the X axis, and the outputs row by row. Rows 2 and Cols 3 give 4 + 8 + 12 + 24 =
        /// 48 bytes. The byte casts keep only the low 8 bits, so 256 becomes 0.
        /// </summary>
        public byte[] Serialize()
        {
            var outputStream = new List<byte>();
            var arrayOutputStr = new byte[0];

            outputStream.Add((byte)Type);
            outputStream.Add(Convert.ToByte(Enabled));
            outputStream.Add((byte)Rows);
            outputStream.Add((byte)Cols);

            if (Rows > 1) {
                Array.Resize(ref arrayOutputStr, Rows * ELEM_SIZE);
                for (int i = 0; i < Rows; i++) {
                    Array.Copy(BitConverter.GetBytes(Input1[i]), 0, arrayOutputStr, i * ELEM_SIZE, ELEM_SIZE);
                }
                outputStream.AddRange(arrayOutputStr);
            }

            Array.Resize(ref arrayOutputStr, Cols * ELEM_SIZE);
            for (int i = 0; i < Cols; i++) {
                Array.Copy(BitConverter.GetBytes(Input0[i]), 0, arrayOutputStr, i * ELEM_SIZE, ELEM_SIZE);
            }
            outputStream.AddRange(arrayOutputStr);

            Array.Resize(ref arrayOutputStr, Rows * Cols * ELEM_SIZE);
            for (int row = 0; row < Rows; row++) {
                for (int col = 0; col < Cols; col++) {
                    Array.Copy(BitConverter.GetBytes(Output[row * Cols + col]), 0, arrayOutputStr, (row * Cols + col) * ELEM_SIZE, ELEM_SIZE);
                }
            }

            outputStream.AddRange(arrayOutputStr);

            return outputStream.ToArray();
        }

        /// <summary>
        /// The load runs inside the scope returned by UndoCaptureScope.Suppress, which is disposed
        /// even if parsing throws.
        /// </summary>
        public void Deserialize(byte[] stream)
        {
            using (UndoCaptureScope.Suppress())
            {
                DeserializeStream(stream);
            }
        }
        /// <summary>
        /// The header must match the current Type, Rows and Cols, so a stream cannot reshape the
        /// table. Enabled is the only header field taken from it. The expected length is computed
        /// in long, and extra trailing bytes are accepted; 2 rows by 3 cols needs at least 48
        /// bytes.
        /// </summary>
        private void DeserializeStream(byte[] stream)
        {
            if (stream == null || stream.Length < 4)
            {
                throw new ArgumentException("Table id " + Id + " received is not valid.");
            }

            if (Type != (TableType)stream[0]
                || Rows != stream[2]
                || Cols != stream[3])
            {
                throw new ArgumentException("Table id " + Id + " received is not valid.");
            }

            long expectedLength = 4L
                + (Rows > 1 ? (long)Rows * ELEM_SIZE : 0L)
                + (long)Cols * ELEM_SIZE
                + (long)Rows * Cols * ELEM_SIZE;
            if (stream.Length < expectedLength)
            {
                throw new ArgumentException("Table id " + Id + " received is not valid.");
            }

            // Any nonzero byte reads as true.
            Enabled = Convert.ToBoolean(stream[1]);

            //offset from message header timeouts mmap table type rows cols
            int offset = 4;
            float[] values = null;

            if (Rows > 1) {
                values = new float[Rows];

                for (int row = 0; row < Rows; row++) {
                    values[row] = BitConverter.ToSingle(stream, offset);
                    offset += ELEM_SIZE;
                }

                // Copy our values to our array
                Input1.CopyFrom(values);
            }

            values = new float[Cols];

            for (int column = 0; column < Cols; column++) {
                values[column] = BitConverter.ToSingle(stream, offset);
                offset += ELEM_SIZE;
            }

            Input0.CopyFrom(values);

            values = new float[Rows * Cols];

            for (int row = 0; row < Rows; row++) {
                for (int column = 0; column < Cols; column++) {
                    values[row * Cols + column] = BitConverter.ToSingle(stream, offset);
                    offset += ELEM_SIZE;
                }
            }

            Output.CopyFrom(values);
            // The loaded values are treated as matching the device, so dirty flags and Dirty are
            // cleared after the copies.
            Output.ResetDirtyFlags();

            Input0.ResetDirtyFlags();
            Input1.ResetDirtyFlags();

            Dirty = false;

            CalculateCurrentPosition();
        }

        /// <summary>
        /// Same undo suppression as the whole-stream overload.
        /// </summary>
        public void Deserialize(ElementType elem, int[] offsets, List<float[]> values)
        {
            using (UndoCaptureScope.Suppress())
            {
                DeserializeElements(elem, offsets, values);
            }
        }

        /// <summary>
        /// Applies partial updates: values[i] is written into the chosen array starting at
        /// offsets[i]. For a known element type the whole batch is checked before any write, so a
        /// bad run leaves every array unchanged. With Cols 4 and INPUT_0, offset 2 with 2 values
        /// passes (2 &lt;= 4 - 2), while offset 3 with 2 values throws. An unknown type skips the
        /// check and writes nothing but still clears the dirty state.
        /// </summary>
        private void DeserializeElements(ElementType elem, int[] offsets, List<float[]> values)
        {
            if (offsets.Length != values.Count)
            {
                throw new ArgumentException("Inconsistency in package received. Different " +
                    "number of offsets from data items");
            }

            int elementLength = -1;
            if (elem == ElementType.INPUT_0)
            {
                elementLength = Cols;
            }
            else if (elem == ElementType.INPUT_1)
            {
                elementLength = Rows;
            }
            else if (elem == ElementType.OUTPUT)
            {
                elementLength = Cols * Rows;
            }

            if (elementLength >= 0)
            {
                for (int i = 0; i < offsets.Length; i++)
                {
                    float[] vals = values[i];
                    int offset = offsets[i];
                    if (vals == null || offset < 0 || offset > elementLength - vals.Length)
                    {
                        throw new ArgumentException("Table id " + Id + ". Element offset out of range in package received");
                    }
                }
            }

            // Disable events before deserializion
            Output.EventsEnabled = false;
            Input0.EventsEnabled = false;
            Input1.EventsEnabled = false;

            for (int i = 0; i < offsets.Length; i++)
            {
                int offset = offsets[i];
                float[] vals = values[i];

                if (elem == ElementType.INPUT_0)
                {
                    for (int j = 0; j < vals.Length; j++)
                    {
                        Input0[j + offset] = vals[j];
                    }
                }
                else if (elem == ElementType.INPUT_1)
                {
                    for (int j = 0; j < vals.Length; j++)
                    {
                        Input1[j + offset] = vals[j];
                    }
                }
                else if (elem == ElementType.OUTPUT)
                {
                    for (int j = 0; j < vals.Length; j++)
                    {
                        Output[j + offset] = vals[j];
                    }
                }
            }

            // Events come back on before the dirty flags are reset, so the arrays end clean and
            // Dirty ends false.
            Output.EventsEnabled = true;
            Input0.EventsEnabled = true;
            Input1.EventsEnabled = true;

            Output.ResetDirtyFlags();
            Input0.ResetDirtyFlags();
            Input1.ResetDirtyFlags();

            Dirty = false;

            CalculateCurrentPosition();
        }

        /// <summary>
        /// Multi-line summary; the axes and outputs are joined with each value's default
        /// formatting.
        /// </summary>
        public override string ToString()
        {
            return "Table: " + Name +
                "\nID:" + Id +
                "\nCategory:" + Category +
                "\nType: " + Type +
                "\nRows:" + Rows +
                "\nCols:" + Cols +
                "\nX Axis:" + string.Join(", ", Input0) +
                "\nY Axis:" + string.Join(", ", Input1) +
                "\nOutput:" + string.Join(", ", Output);
        }

        /// <summary>
        /// Double dispatch: calls the visitor's overload for TableModel and returns its result.
        /// </summary>
        public override T Accept<T>(IDataModelVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
