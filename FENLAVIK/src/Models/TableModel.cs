/*
 * Holds a one- or two-dimensional lookup table: an X axis (Input0, Cols breakpoints), an optional
 * Y axis (Input1, Rows breakpoints) and a row-major Output grid of Rows*Cols floats, persisted to
 * XML through the attributed properties. connectLinks must resolve the data links before
 * CalculateCurrentPosition can place the live inputs on the grid as fractional cell coordinates.
 * The cached min/max limits feed the percent conversions and must be refreshed after the arrays
 * change, which setTableElement, modifyData and deserialize do. serialize and deserialize share
 * one byte layout, and GetHash reduces the same arrays to one 16-bit CRC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using FENLAVIK.Comms.Messages;

namespace FENLAVIK.Models
{
    public class TableModel : DataModel
    {
        /// <summary>
        /// The numeric values are written as the first byte of serialize and checked by
        /// deserialize. A 1x16 or 1x32 table has one row and no Y axis.
        /// </summary>
        public enum TableType : byte { T1x16 = 0, T1x32 = 1, T16x16 = 2, T32x32 = 3 }
        public enum TableFunction : int { Normal = 0, PercentTrim = 1};
        public enum ElementType : byte { INPUT_0 = 0, INPUT_1 = 1, OUTPUT = 2 }
        public enum DataSource {NONE = 0, TPS_HRT = 1  }
        /// <summary>
        /// 4 bytes per float in every byte buffer below. ELEM_SIZE / 2 is the 2 bytes of a UInt16
        /// hash.
        /// </summary>
        [XmlIgnore] public const int ELEM_SIZE = sizeof(float);
        #region Model Info
        [XmlElement(ElementName = "name")] public String Name { get; set; }       
        [XmlElement(ElementName = "enabled")] public Boolean Enabled { get; set; }
        [XmlElement(ElementName = "type")] public TableType Type { get; set; }
        [XmlElement(ElementName = "function")] public TableFunction Function { get; set; }
        [XmlElement(ElementName = "cols")] public UInt16 Cols { get; set; } // columns : values of X axis
        [XmlElement(ElementName = "rows")] public UInt16 Rows { get; set; } // rows : values of Y axis
        [XmlElement(ElementName = "input_0_LinkId")] public UInt16 Input0LinkId { get; set; } // x axis
        [XmlElement(ElementName = "input_1_LinkId")] public UInt16 Input1LinkId { get; set; }// y axis
        [XmlElement(ElementName = "output_LinkId")] public UInt16 OutputLinkId { get; set; }
        [XmlElement(ElementName = "input_0_name")] public String Input0Name { get; set; }     // X axis name
        [XmlElement(ElementName = "input_1_name")] public String Input1Name { get;  set; }    // Y axis name
        [XmlElement(ElementName = "output_name")] public String OutputName { get; set; }      // table value name
        [XmlElement(ElementName = "incVal")] public float IncrementValue { get; set;}
        [XmlElement(ElementName = "defaultValue")] public float DefaultValue { get; set; }
        [XmlElement(ElementName = "SourceFor")] public DataSource SourceFor { get; set; }
        [XmlIgnore]
        public DataLinkModel input_0_Link;
        [XmlIgnore]
        public DataLinkModel input_1_Link;
        [XmlIgnore]
        public DataLinkModel output_Link;
        [XmlIgnore]
        public float input_0_min;
        [XmlIgnore]
        public float input_0_max;
        [XmlIgnore]
        public float input_1_min;
        [XmlIgnore]
        public float input_1_max;
        [XmlIgnore]
        public float output_min;
        [XmlIgnore]
        public float output_max;
        /// <summary>
        /// The defaults give room for 32 breakpoints per axis and a 32x32 grid. The constructors
        /// and deserialize trim them to Cols, Rows and Rows*Cols.
        /// </summary>
        [XmlArray(ElementName = "input_0")] public float[] Input0 { get; set; } = new float[32];
        [XmlArray(ElementName = "input_1")] public float[] Input1 { get; set; } = new float[32];
        [XmlArray(ElementName = "output")] public float[] Output { get; set; } = new float[1024];
        [XmlIgnore] public float CurrPositionX { get; set; } = 0;
        [XmlIgnore] public float CurrPositionY { get; set; } = 0;
        /// <summary>
        /// Rounded cell indices, set only by CalculateCurrentPosition.
        /// </summary>
        [XmlIgnore] public int CurrPositionXInt { get; private set; } = 0;
        [XmlIgnore] public int CurrPositionYInt { get; private set; } = 0;
        [XmlIgnore] public bool AutotuneTarget;
        
        #endregion

        #region Constructors
        public TableModel() : base(typeof(TableModel))
        {
        }

        public TableModel(String tableName, TableType type, UInt16 id, UInt16 cols, UInt16 rows, float[] input_0, float[] input_1, float[] output,
            String input_0_name, String input_1_name, String output_name) : this(tableName, type, id, cols, rows, input_0_name, input_1_name, output_name)
        {
            // The clones replace the arrays sized by the chained constructor, so the lengths now
            // follow the caller's arrays. For one-row types Input1 stays the zero-filled array of
            // length Rows.
            Input0 = (float[])input_0.Clone();
            if (type == TableType.T16x16 || type == TableType.T32x32)
                Input1 = (float[])input_1.Clone();
            Output = (float[])output.Clone();
        }

        public TableModel(String tableName, TableType type, UInt16 id, UInt16 cols, UInt16 rows,
            String input_0_name, String input_1_name, String output_name)
        {
                Name = String.Copy(tableName);
                Input0Name = String.Copy(input_0_name);
                Input1Name = String.Copy(input_1_name);
                OutputName = String.Copy(output_name);
                Type = type;
                Id = id;
                // Initialize sizes and arrays
                Cols = cols;
                Rows = rows;
                // Array.Resize needs a ref variable, and a property cannot be passed by ref, hence
                // the local copy. Resizing keeps leading values and pads with zeros.
                float[] resized = Input0;
                Array.Resize(ref resized, Cols);
                Input0 = resized;
                resized = Input1;
                Array.Resize(ref resized, Rows);
                Input1 = resized;
                resized = Output;
                Array.Resize(ref resized, Cols * Rows);
                Output = resized;
        }

        public void postLoadCheck()
        {
            // A float element missing from the XML deserializes as 0, which is replaced by a step
            // of 0.1.
            if (IncrementValue == 0.0)
                IncrementValue = 0.1f;
        }
        #endregion

        #region Data methods. Ways to access/modify data
        /// <summary>
        /// Recalculate all the data limits
        /// </summary>
        public void recalcAllDataLimits()
        {
            recalcDataLimits(ElementType.INPUT_0);
            recalcDataLimits(ElementType.INPUT_1);
            recalcDataLimits(ElementType.OUTPUT);
        }

        /// <summary>
        /// Recalculate the data limits for one array of the table
        /// </summary>
        /// <param name="type">The array we need to update</param>
        public void recalcDataLimits(ElementType type)
        {
            switch (type)
            {
                case ElementType.INPUT_0:
                    // Min and Max scan the whole array, so every stored element counts, and an
                    // empty array would throw.
                    input_0_min = Input0.Min();
                    input_0_max = Input0.Max();
                    break;
                case ElementType.INPUT_1:
                    input_1_min = Input1.Min();
                    input_1_max = Input1.Max();
                    break;
                case ElementType.OUTPUT:
                    // adds a 20% margin above max and below min to leave the minimum and maximum cells free
                    // when the table is used to display the value of some channel in a graph in the future
                    output_min = Output.Min() - (0.2f * Math.Abs(Output.Min()));
                    output_max = Output.Max() + (0.2f * Math.Abs(Output.Max()));
                    break;
            }
        }

        /// <summary>
        /// Based on the current position of the table, calculates the percentage off-set
        /// of the current cell relative to its neighbors
        /// Off-set = abs(current_position_x - cell_x) + abs(current_position_y - cell_y)
        /// Need to multiply off-set by 100 to obtain overall table off-set in %
        /// </summary>
        /// <returns></returns>
        public float GetCurrentPositionOffsetFromCellCenter()
        {
            // Distance in cells from the rounded cell, summed over both axes. For example, X 2.3
            // with XInt 2 and Y 4.6 with YInt 5 give 0.3 + 0.4, returned as 70. The result ranges
            // from 0 to 100.
            double offsetX = Math.Abs(CurrPositionX - CurrPositionXInt);
            double offsetY = Math.Abs(CurrPositionY - CurrPositionYInt);
            return (float)( (offsetX + offsetY) * 100);
        }

        /// <summary>
        /// Calculate the current position of the table given the current state.
        /// Depending on the nature of the table, the position will map a linear value, 
        /// e.g. change between X.X where X is a row/col index, and .X is the percentage
        /// of the value in that row or col
        /// 
        /// </summary>
        public void CalculateCurrentPosition()
        {
            // One-row tables are not positioned, so earlier positions stay as they were. This
            // matches connectLinks, which leaves input_1_Link unset for them.
            if (Rows == 1)
                return;
            // Used as-is when the value is not below any breakpoint, which places it on the last
            // column or row.
            CurrPositionX = Cols - 1;
            CurrPositionY = Rows - 1;
            float val_0 = input_0_Link.Value;
            float val_1 = input_1_Link.Value;
            // Assumes an ascending axis and stops at the first breakpoint above the value. For
            // Input0 {0,1000,2000,3000} and value 1500, i = 2 and the position is 1 + 500/1000 =
            // 1.5. A value below Input0[0] yields a negative position that is clamped to 0 below.
            for (int i = 1; i < Cols; i++)
            {
                if (val_0 < Input0[i])
                {
                    float range = Input0[i] - Input0[i - 1];
                    CurrPositionX = i-1 + (1.0f * (val_0 - Input0[i - 1])) / range;
                    break;
                }
            }

            CurrPositionX = CurrPositionX < 0 ? 0 : CurrPositionX;
            CurrPositionX = CurrPositionX >= Cols ? (Cols - 1) : CurrPositionX;

            for (int i = 1; i < Rows; i++)
            {
                if (val_1 < Input1[i])
                {
                    float range = Input1[i] - Input1[i - 1];
                    CurrPositionY = i - 1 + (1.0f * (val_1 - Input1[i - 1])) / range;
                    break;
                }
            }
            CurrPositionY = CurrPositionY < 0 ? 0 : CurrPositionY;
            CurrPositionY = CurrPositionY >= Rows ? (Rows - 1) : CurrPositionY;

            // AwayFromZero makes a midpoint such as 2.5 round to 3 rather than to the even 2.
            CurrPositionXInt = (int)Math.Round(CurrPositionX, MidpointRounding.AwayFromZero);
            CurrPositionYInt = (int)Math.Round(CurrPositionY, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Connects the data links and makes them easily accessible. This method is specially important
        /// in two scenarios: (1) when the data manager has just been created, potentially in a different 
        /// order than the tables; (2) the user has made changes in any of the data links and the tables need 
        /// updated access.
        /// </summary>
        /// <param name="dataManager"></param>
        public void connectLinks(DeviceDataModel dataManager)
        {
            // Links set before a failing lookup stay assigned when the exception is thrown.
            DataLinkModel link = dataManager.GetDataLink(Input0LinkId);
            if (link == null)
            {
                throw new ArgumentException("Table id " + Id + ". No data id specified for input 0");
            }
            input_0_Link = link;
            link = dataManager.GetDataLink(OutputLinkId);
            if (link == null)
            {
                throw new ArgumentException("Table id " + Id + ". No data id specified for output");
            }
            output_Link = link;
            // Only two-dimensional tables need the Y-axis link.
            if (Rows > 1)
            {
                link = dataManager.GetDataLink(Input1LinkId);
                if (link == null)
                {
                    throw new ArgumentException("Table id " + Id + ". No data id specified for input 1");
                }
                input_1_Link = link;
            }
        }

        /// <summary>
        /// k is a fraction, 0 to 1, of the cached range. For input_0 limits 500 to 6500, k = 0.25
        /// gives 2000. Output uses the widened range from recalcDataLimits.
        /// </summary>
        public float getValueAtPercent(ElementType type, float k)
        {
            float min, max;
            switch (type)
            {
                case ElementType.INPUT_0:
                    min = input_0_min; max = input_0_max;
                    break;
                case ElementType.INPUT_1:
                    min = input_1_min; max = input_1_max;
                    break;
                case ElementType.OUTPUT:
                    // when receiving this signal, the percentage was calculated redundantly over a big
                    // range that had been adjusted to the range limits after increasing them by a factor.
                    // So we recalculate the range from this factored minimum and incorporate the percentage
                    // of the real range (redundant space is disregardable)
                    min = output_min; max = output_max;
                    break;
                default:
                    return 0;
            }
            return min + (max - min) * k;
        }

        /// <summary>
        /// The inverse of getValueAtPercent: 2000 on the range 500 to 6500 gives 0.25. A zero-width
        /// range returns 0 instead of dividing by zero.
        /// </summary>
        public float getPercentValue(ElementType type, float value)
        {
            float min, max;
            switch (type)
            {
                case ElementType.INPUT_0:
                    min = input_0_min; max = input_0_max;
                    break;
                case ElementType.INPUT_1:
                    min = input_1_min; max = input_1_max;
                    break;
                case ElementType.OUTPUT:
                    min = output_min; max = output_max;
                    break;
                default:
                    return 0;
            }
            if (max == min)
                return 0;
            return (value - min) / (max - min);
        }


        /// <summary>
        /// Allocates a fresh array of the exact size and copies that many values, so data must be
        /// at least that long, and any extra values are ignored.
        /// </summary>
        public void setTableElement(ElementType type, float[] data)
        {
            switch (type)
            {
                case ElementType.INPUT_0:
                    Input0 = new float[Cols];
                    Array.Copy(data, Input0, Cols);
                    break;
                case ElementType.INPUT_1:
                    Input1 = new float[Rows];
                    Array.Copy(data, Input1, Rows);
                    break;
                case ElementType.OUTPUT:
                    Output = new float[Rows*Cols];
                    Array.Copy(data, Output, Rows*Cols);
                    break;
                
            }
            recalcDataLimits(type);
        }

        public float GetOutputValue(int row, int col)
        {
            // Row-major: with 16 columns, row 2, column 3 is index 35.
            return Output[row * Cols + col];
        }
        /// <summary>
        /// Spaces values evenly by index between the two endpoints, without looking at the axis
        /// values. For arr[2] = 10 and arr[6] = 30, the step is 5 and the gaps become 15, 20, 25.
        /// Adjacent or reversed indices leave the array unchanged.
        /// </summary>
        private void LinearInterpolate(float[] arr, int startIdx, int stopIdx)
        {
            if (startIdx >= stopIdx || (stopIdx - startIdx == 1))
                return;
            float step = (arr[stopIdx] - arr[startIdx])/(Math.Abs(stopIdx - startIdx));
            for (int i = startIdx + 1; i < stopIdx; i++)
            {
                arr[i] = arr[i - 1] + step;
            }
        }

        public void LinearInterpolateInput1(int startIdx, int stopIdx)
        {
            LinearInterpolate(Input1, startIdx, stopIdx);
        }
        public void LinearInterpolateInput0(int startIdx, int stopIdx)
        {
            LinearInterpolate(Input0, startIdx, stopIdx);
        }
        /// <summary>
        /// Weights each cell by its X-axis distance from the start breakpoint, not by index. For
        /// Input0 {0,1000,3000} with 10 at column 0 and 40 at column 2, column 1 becomes 30 *
        /// 1000/3000 + 10 = 20. The loop rewrites the start cell with its own value and never
        /// touches the stop cell.
        /// </summary>
        public void InterpolateRow(int rowIdx, int startIdx, int stopIdx)
        {
            float start = Output[rowIdx * Cols + startIdx];
            float stop = Output[rowIdx * Cols + stopIdx];
            float totalColSteps = Math.Abs(Input0[stopIdx] - Input0[startIdx]);
            int partialColSteps = stopIdx - startIdx;
            // Equal breakpoints at both ends would divide by zero, so the row is left unchanged.
            if (totalColSteps == 0.0f)
                return;

            for (int i = 0; i < partialColSteps; i++)
            {
                float partialStep = Math.Abs(Input0[i + startIdx] - Input0[startIdx]);
                Output[rowIdx * Cols + i + startIdx] = Mathematics.Utils.Interpolate(start, stop, partialStep, totalColSteps);
            }
        }

        /// <summary>
        /// The same scheme as InterpolateRow, applied down one column and weighted by the Y-axis
        /// breakpoints.
        /// </summary>
        public void InterpolateCols(int colIdx, int startIdx, int stopIdx)
        {
            float start = Output[startIdx * Cols + colIdx];
            float stop = Output[stopIdx * Cols + colIdx];
            float totalRowSteps = Math.Abs(Input1[stopIdx] - Input1[startIdx]);
            int partialRowSteps = stopIdx - startIdx;
            if (totalRowSteps == 0.0f)
                return;
            for (int i = 0; i < partialRowSteps; i++)
            {
                float partialStep = Math.Abs(Input1[i + startIdx] - Input1[startIdx]);
                Output[(startIdx + i) * Cols + colIdx] = Mathematics.Utils.Interpolate(start, stop, partialStep, totalRowSteps);
            }
        }

       /// <summary>
       /// Computes a CRC over the bytes of each array and then a CRC over the three 16-bit results,
       /// so any changed breakpoint or cell changes the result. Only the first Cols, Rows and
       /// Rows*Cols elements are hashed. Float bytes follow BitConverter, meaning the machine's
       /// byte order.
       /// </summary>
       public override UInt16 GetHash()
        {
            UInt16 hash_input_1, hash_input_0, hash_out;

            var my_list = new byte[0];
            if (Rows > 1)
            {
                // only calculate input 1 hash if there is actual input 1
                Array.Resize(ref my_list, Rows * ELEM_SIZE);
                for (int i = 0; i < Rows; i++)
                {
                    Array.Copy(BitConverter.GetBytes(Input1[i]), 0, my_list, i * ELEM_SIZE, ELEM_SIZE);
                }
                hash_input_1 = MessageFrame.ComputeCrc(my_list);
            }else
            {
                // A table with one row contributes a fixed 0 for the Y axis.
                hash_input_1 = 0;
            }
            // calculate hash of axis 0
            Array.Resize(ref my_list, Cols * ELEM_SIZE);
            for (int i = 0; i < Cols; i++)
            {
                Array.Copy(BitConverter.GetBytes(Input0[i]), 0, my_list, i * ELEM_SIZE, ELEM_SIZE);
            }
            hash_input_0 = MessageFrame.ComputeCrc(my_list);

            Array.Resize(ref my_list, Cols * Rows * ELEM_SIZE);
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Cols; j++)
                {
                    Array.Copy(BitConverter.GetBytes(Output[i * Cols + j]), 0, my_list, (i * Cols + j) * ELEM_SIZE, ELEM_SIZE);
                }
            }
            hash_out = MessageFrame.ComputeCrc(my_list);
            // finally compute the hash of a buffer containing these hashes
            Array.Resize(ref my_list, 3 * ELEM_SIZE / 2);
            Array.Copy(BitConverter.GetBytes(hash_input_0), 0, my_list, 0, ELEM_SIZE / 2);
            Array.Copy(BitConverter.GetBytes(hash_input_1), 0, my_list, ELEM_SIZE / 2, ELEM_SIZE / 2);
            Array.Copy(BitConverter.GetBytes(hash_out), 0, my_list, ELEM_SIZE, ELEM_SIZE / 2);
            return MessageFrame.ComputeCrc(my_list);
        }


        /// <summary>
        /// Layout: type, enabled, rows, cols (one byte each), then the Y axis only when Rows &gt;
        /// 1, the X axis, and the output row by row, each float in 4 bytes. A 16x16 table takes 4 +
        /// 64 + 64 + 1024 = 1156 bytes, and a 1x16 table takes 4 + 64 + 64 = 132.
        /// </summary>
        public byte[] serialize()
        {
            var to_send = new List<byte>();
            var buffer = new byte[0];
            to_send.Add((byte)Type);
            to_send.Add(Convert.ToByte(Enabled));
            to_send.Add((byte)Rows);
            to_send.Add((byte)Cols);
            if (Rows > 1)
            {
                Array.Resize(ref buffer, Rows * ELEM_SIZE);
                for (int i = 0; i < Rows; i++)
                {
                    Array.Copy(BitConverter.GetBytes(Input1[i]), 0, buffer, i * ELEM_SIZE, ELEM_SIZE);
                }
                to_send.AddRange(buffer);                
            }
            Array.Resize(ref buffer, Cols * ELEM_SIZE);
            for (int i = 0; i < Cols; i++)
            {
                Array.Copy(BitConverter.GetBytes(Input0[i]), 0, buffer, i * ELEM_SIZE, ELEM_SIZE);
            }
            to_send.AddRange(buffer);
            Array.Resize(ref buffer, Cols * Rows * ELEM_SIZE);
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Cols; j++)
                {
                    Array.Copy(BitConverter.GetBytes(Output[i*Cols + j]), 0, buffer, (i*Cols + j) * ELEM_SIZE, ELEM_SIZE);
                }
            }
            to_send.AddRange(buffer);
            return to_send.ToArray();
        }

        public void deserialize(byte[] stream)
        {
            // Accepts only data matching the current type and dimensions, so this refreshes the
            // values of an already-shaped table and cannot reshape it.
            if ((byte)Type != stream[0] || Rows != stream[2] || Cols != stream[3])
                throw new ArgumentException("Table id " + Id + " received is not valid.");
            Type = (TableType)stream[0];
            Enabled = Convert.ToBoolean(stream[1]);
            Rows = stream[2];
            Cols = stream[3];
            int pos = 4;
            // Reads fields in the same order serialize writes them, including skipping the Y axis
            // for one-row tables.
            if (Rows > 1)
            {
                for (int i = 0; i < Rows; i++)
                {
                    Input1[i] = BitConverter.ToSingle(stream, pos);
                    pos += 4;
                }
            }
            for (int i = 0; i < Cols; i++)
            {
                Input0[i] = BitConverter.ToSingle(stream, pos);
                pos += 4;
            }
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Cols; j++)
                {
                    Output[i * Cols + j] = BitConverter.ToSingle(stream, pos);
                    pos += 4;
                }
            }
            // The existing arrays must already be long enough to receive the values. They are
            // trimmed to the exact sizes afterwards so the limits below scan only real data.
            float[] resized = Input0;
            Array.Resize(ref resized, Cols);
            Input0 = resized;
            resized = Input1;
            Array.Resize(ref resized, Rows);
            Input1 = resized;
            resized = Output;
            Array.Resize(ref resized, Cols * Rows);
            Output = resized;
            recalcDataLimits(ElementType.INPUT_0);
            recalcDataLimits(ElementType.INPUT_1);
            recalcDataLimits(ElementType.OUTPUT);
        }

        /// <summary>
        /// Modify the data in this model. 
        /// </summary>
        /// <param name="elem">Which array of the table is going to be modified</param>
        /// <param name="offset">Where is it going to be modified</param>
        /// <param name="data">Data to insert</param>
        /// <param name="recalc">Recalculate data limits at the end of insertion</param>
        public void modifyData(ElementType elem, int offset, float[] data, bool recalc)
        {
            // Writes data.Length consecutive values starting at offset. For Output the offset is a
            // flat row-major index, so a chunk longer than one row continues onto the next row.
            if (elem == ElementType.INPUT_0)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    Input0[i + offset] = data[i];
                }
            }
            else if (elem == ElementType.INPUT_1)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    Input1[i + offset] = data[i];
                }
            }
            else if (elem == ElementType.OUTPUT)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    Output[i + offset] = data[i];
                }
            }
            // Passing false lets a caller batch several writes and recalculate once.
            if (recalc)
                recalcDataLimits(elem);
        }

        /// <summary>
        /// Chunks are applied in order, so where they overlap the later chunk's values remain.
        /// Limits are computed once after all writes.
        /// </summary>
        public void modifyDataBulk(ElementType elem, int[] offsets, List<float[]> data)
        {
            if (offsets.Length != data.Count)
                throw new ArgumentException("Inconsistency in package received. Different number of offsets from data items");
            for (int i = 0; i < offsets.Length; i++)
            {
                modifyData(elem, offsets[i], data.ElementAt(i), false);
            }
            recalcDataLimits(elem);
        }
        #endregion

        #region Misc Methods
        /// <summary>
        /// Counts the positions among the first len where the two arrays differ. Both arrays must
        /// have at least len elements.
        /// </summary>
        private int GetNumberOfDifferentElements(float[] arr1, float[] arr2, int len)
        {
            int count = 0;
            Logger.LogError("{0}:{1}:Different array lengths.", nameof(TableModel), nameof(GetNumberOfDifferentElements));
            for (int i = 0; i < len; i++)
            {
                if (arr1[i] != arr2[i])
                {
                    count++;
                }
            }
            return count;
        }
        public override bool GetComparisonReport(DataModel otherModel, ref String comparisonReport)
        {
            // The base comparison runs first, and its failure ends the comparison.
            if (!base.GetComparisonReport(otherModel, ref comparisonReport))
                return false;
            if (otherModel is TableModel other_table)
            {
                if (other_table.Type != Type)
                {
                    comparisonReport = "Incompatible table type";
                    return false;
                }
                // Names are compared ignoring case and surrounding whitespace. A difference is
                // only reported in the text and does not make the comparison fail.
                if (!Name.ToLower().Trim().Equals(other_table.Name.ToLower().Trim()))
                {
                    comparisonReport = "Different names. ";
                }
                int numDifferences = 0;
                if (Rows > 1)
                {
                    numDifferences = GetNumberOfDifferentElements(Input1, other_table.Input1, Rows);
                    if (numDifferences > 0)
                        comparisonReport = comparisonReport + "Input axis Y has " + numDifferences + " different elements";
                }
                numDifferences = GetNumberOfDifferentElements(Input0, other_table.Input0, Cols);
                if (numDifferences > 0)
                    comparisonReport = comparisonReport + "Input axis X has " + numDifferences + " different elements";
                numDifferences = GetNumberOfDifferentElements(Output, other_table.Output, Rows*Cols);
                if (numDifferences > 0)
                    comparisonReport = comparisonReport + "Output has " + numDifferences + " different elements";
                // Differences are described in the report but still return true. false is returned
                // only for an incompatible table type or a model that is not a table.
                return true;
            }
            else
            {
                Logger.LogError("{0}:{1}:Received model is not a table.", nameof(TableModel), nameof(GetComparisonReport));
                comparisonReport = "Error. Received model is not a table";
                return false;
            }
        }

        /// <summary>
        /// Overrides the base.
        /// Takes the contents of a Table to copy lookup values
        /// from.  Only use on tables that have the same structure
        /// the values will be blatted in over the top.
        /// 
        /// If the tables type don't match then an Exception ensues.
        /// </summary>
        /// <param name="model">Table class.</param>
        public override void MergeWith(DataModel model)
        {
            TableModel table;

            // A model that is not a table is ignored without error.
            if ((table = model as TableModel) != null)
            {
                base.MergeWith(table);

                // The base merge has already run when a type mismatch throws.
                if (table.Type != Type)
                    throw new Exception("Different types.");
            }
        }

        public override string ToString()
        {
            // Prints the full axis and output arrays, including any unused trailing elements.
            return
                "Table: " + Name + "\n" +
                "ID:" + Id + "\n" +
                "Category:" + Category + "\n" +
                "Type: " + Type + "\n" +
                "Rows:" + Rows + "\n" +
                "Cols:" + Cols + "\n" +
                "X Axis:" + String.Join(", ", Input0) + "\n" +
                "Y Axis:" + String.Join(", ", Input1) + "\n" +
                "Output:" + String.Join(", ", Output);
        }
        #endregion
    }
}
