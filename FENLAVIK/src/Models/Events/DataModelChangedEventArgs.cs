/*
 * Carries the details of a change to a data model or of the result of an operation on one. Each
 * constructor covers one case: a table edit of one cell or of several chunks, a driver change, a
 * data-link value, or an operation status. Each constructor records the kind of model in Type. The
 * status constructor also updates the model's NVMDirty flag. Setters are protected, so after
 * construction the values are read-only to consumers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLAVIK.Models.Events
{
    public class DataModelChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Check if changed data is table type and there's more than
        /// one cell being changed
        /// </summary>
        /// <returns></returns>
        public bool IsTableMultiCellEdit()
        {
            // Only the list-based table constructor leaves DispersedValues non-null, because the
            // single-cell constructor sets it to null.
            if (Type == typeof(TableModel) && DispersedValues != null)
                return true;
            return false;
        }

        public bool IsFullTableEdit()
        {
            // Indexes Offsets[0] and DispersedValues[0], so call it only when IsTableMultiCellEdit
            // is true. It is a full edit when the first chunk starts at 0 and spans the whole
            // Output array, for example 256 values for a 16x16 table.
            if (Type == typeof(TableModel) && 
                Offsets[0] == 0 && DispersedValues[0].Length == ((DataModel as TableModel).Output.Length))
                return true;
            return false;
        }

        public DataModelChangedEventArgs()
        {
            
        }

        public DataModelChangedEventArgs(TableModel table, Type type, UInt16 id, TableModel.ElementType elem_type,
            int[] offsets, List<float[]> listOfValues)
        {
            Id = id;
            DataModel = table;
            // Each offset is paired with the chunk at the same index. Id and DataModel are already
            // assigned when a mismatch throws.
            if (offsets.Length != listOfValues.Count)
                throw new ArgumentException("Inconsistency between number of chunks to be modified");
            Offsets = offsets;
            DispersedValues = listOfValues;
            ElemTableType = elem_type;
            // Type is fixed by the overload chosen, not taken from the type argument. The same
            // holds in the other typed constructors.
            Type = typeof(TableModel);
        }

        public DataModelChangedEventArgs(TableModel table, Type type, UInt16 id, TableModel.ElementType elem_type,
            int offset, float val)
        {
            Id = id;
            DataModel = table;
            Offsets = new int[1];
            Offsets[0] = offset;
            Value = val;
            DispersedValues = null;
            ElemTableType = elem_type;
            Type = typeof(TableModel);
        }

        /// <summary>
        /// A driver change without a memory operation is recorded as MemoryType.None.
        /// </summary>
        public DataModelChangedEventArgs(DriverModel driver, Type type, UInt16 id) : this(driver, type, id, MemoryType.None)
        {
            
        }

        public DataModelChangedEventArgs(DriverModel driver, Type type, UInt16 id, MemoryType memoryType)
        {
            Id = id;
            DataModel = driver;
            this.Type = typeof(DriverModel);
            this.MemoryType = memoryType;
        }

        public DataModelChangedEventArgs(DataLinkModel dataLink, UInt16 id, float val)
        {
            Type = typeof(DataLinkModel);
            Id = id;
            DataModel = dataLink;
            Value = val;
        }

        /// <summary>
        /// Takes a status value.
        /// </summary>
        /// <param name="status">Result of the operation on the data model.</param>
        public DataModelChangedEventArgs(OperationStatus status, UInt16 id, DataModel dataModel, MemoryType memoryType = MemoryType.Volatile)
        {
            // Type comes from the model itself here, so this constructor works for any DataModel
            // subclass.
            this.Type = dataModel.ModelType;
            Status = status;
            Id = id;
            this.DataModel = dataModel;
            this.MemoryType = memoryType;
            // A volatile write to a driver or table marks its non-volatile copy dirty. A
            // non-volatile operation clears the flag only on MemoryOperationOk, so a failed memory
            // write leaves it set.
            if (memoryType == MemoryType.Volatile)
            {
                if (Type == typeof(DriverModel) || Type == typeof(TableModel))
                {
                    dataModel.NVMDirty = true; // probably redundant
                }
            }
            else
            {
                if (status == OperationStatus.MemoryOperationOk)
                    dataModel.NVMDirty = false;
            }
        }

        public UInt16 Id
        {
            get;
            protected set;
        }

        public OperationStatus Status
        {
            get;
            protected set;
        }

        public MemoryType MemoryType
        {
            get;
            protected set;
        }

        public DataModel DataModel
        {
            get;
            protected set;
        }

        public int[] Offsets
        {
            get;
            protected set;
        }

        public float Value
        {
            get;
            protected set;
        }

        public List<float[]> DispersedValues
        {
            get;
            protected set;
        }

        public TableModel.ElementType ElemTableType
        {
            get;
            protected set;
        }

        public Type Type
        {
            get;
            protected set;
        }
    }
}
