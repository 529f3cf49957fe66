/*
 * Captures the values of a device data model at one moment so that two captures can be compared.
 * DeviceDataModelSnapshot records the data-link ids and builds one TableSnapshot per table and one
 * DriverSnapshot per driver, keyed by id. Its IsEqual first requires identical id sets and then
 * hands each table and driver pair to that item's own IsEqual. Those compare lists element by
 * element, so order matters there, while data-link ids are compared as a set.
 */
using FENLAVIK.Models.Data;
using System.Collections.Generic;
using System.Linq;

namespace FENLAVIK.Models
{
    /// <summary>
    /// Holds a driver's configuration parameter values and its input and output link ids, in their
    /// source order.
    /// </summary>
    public class DriverSnapshot
    {
        /// <summary>
        /// Private members can still be read on the other instance inside IsEqual, because C#
        /// access is checked per type, not per object.
        /// </summary>
        private List<float> Parameters { get; set; } = new List<float>();
        private List<ushort> Inputs { get; set; } = new List<ushort>();
        private List<ushort> Outputs { get; set; } = new List<ushort>();

        /// <summary>
        /// Parameters and link ids are value types, so the lists hold copies, and later edits to
        /// the driver do not change this snapshot.
        /// </summary>
        public DriverSnapshot(Data.Driver.DriverModel driver)
        {
            foreach (Data.Driver.DriverModelParam param in driver.ConfigParams.ToArray())
            {
                Parameters.Add(param.Value);
            }
            foreach (ushort input in driver.InputLinkIds.ToArray())
            {
                Inputs.Add(input);
            }
            foreach (ushort output in driver.OutputLinkIds.ToArray())
            {
                Outputs.Add(output);
            }
        }

        /// <summary>
        /// Returns false for null or for any difference in list length. Otherwise it compares
        /// parameters, then inputs, then outputs, index by index, and stops at the first
        /// difference: parameters [1, 2] against [1, 3] fail at index 1. Because NaN != NaN, a NaN
        /// parameter makes the result false even against an identical capture.
        /// </summary>
        public bool IsEqual(DriverSnapshot snapshot)
        {
            if (snapshot == null) { return false; }
            bool result = true;
            if (Parameters.Count == snapshot.Parameters.Count &&
               Inputs.Count == snapshot.Inputs.Count &&
               Outputs.Count == snapshot.Outputs.Count)
            {
                for (int index = 0; index < Parameters.Count; ++index)
                {
                    if (Parameters[index] != snapshot.Parameters[index])
                    {
                        result = false;
                        break;
                    }
                }
                if (result)
                {
                    for (int index = 0; index < Inputs.Count; ++index)
                    {
                        if (Inputs[index] != snapshot.Inputs[index])
                        {
                            result = false;
                            break;
                        }
                    }
                }
                if (result)
                {
                    for (int index = 0; index < Outputs.Count; ++index)
                    {
                        if (Outputs[index] != snapshot.Outputs[index])
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            else { result = false; }
            return result;
        }
    }

    /// <summary>
    /// Holds a table's two input axes and its output points as copied float lists.
    /// </summary>
    public class TableSnapshot
    {
        private List<float> Input0 { get; set; } = new List<float>();
        private List<float> Input1 { get; set; } = new List<float>();
        private List<float> Output { get; set; } = new List<float>();

        public TableSnapshot(Data.Table.TableModel table)
        {
            foreach (float input0Point in table.Input0.ToArray())
            {
                Input0.Add(input0Point);
            }
            foreach (float input1Point in table.Input1.ToArray())
            {
                Input1.Add(input1Point);
            }
            foreach (float outputPoint in table.Output.ToArray())
            {
                Output.Add(outputPoint);
            }
        }

        /// <summary>
        /// Same rule as the driver comparison: equal lengths for all three lists, then exact
        /// equality at every index. The same reordered points, or the same points at a different
        /// index, count as different.
        /// </summary>
        public bool IsEqual(TableSnapshot snapshot)
        {
            if (snapshot == null) { return false; }
            bool result = true;
            if (Input0.Count == snapshot.Input0.Count &&
               Input1.Count == snapshot.Input1.Count &&
               Output.Count == snapshot.Output.Count)
            {
                for (int index = 0; index < Input0.Count; ++index)
                {
                    if (Input0[index] != snapshot.Input0[index])
                    {
                        result = false;
                        break;
                    }
                }
                if (result)
                {
                    for (int index = 0; index < Input1.Count; ++index)
                    {
                        if (Input1[index] != snapshot.Input1[index])
                        {
                            result = false;
                            break;
                        }
                    }
                }
                if (result)
                {
                    for (int index = 0; index < Output.Count; ++index)
                    {
                        if (Output[index] != snapshot.Output[index])
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            else { result = false; }
            return result;
        }
    }

    /// <summary>
    /// Captures the whole model: data-link ids, plus table and driver snapshots keyed by the Id of
    /// each table and driver.
    /// </summary>
    public class DeviceDataModelSnapshot
    {
        /// <summary>
        /// Only the keys of AllDataLinks are kept, so a change inside a data link is not seen while
        /// its id stays.
        /// </summary>
        private List<ushort> DataLinks { get; set; } = new List<ushort>();
        private Dictionary<ushort, TableSnapshot> Tables { get; set; } = new Dictionary<ushort, TableSnapshot>();
        private Dictionary<ushort, DriverSnapshot> Drivers { get; set; } = new Dictionary<ushort, DriverSnapshot>();

        /// <summary>
        /// Tables and drivers are stored by indexer assignment, so a later item with an Id already
        /// seen replaces the earlier one instead of throwing.
        /// </summary>
        public DeviceDataModelSnapshot(DeviceDataModel source)
        {
            foreach (ushort dataLink in source.AllDataLinks.Keys)
            {
                DataLinks.Add(dataLink);
            }

            foreach (Data.Table.TableModel table in source.AllTables.Values)
            {
                Tables[table.Id] = new TableSnapshot(table);
            }

            foreach (Data.Driver.DriverModel driver in source.AllDrivers.Values)
            {
                Drivers[driver.Id] = new DriverSnapshot(driver);
            }
        }

        /// <summary>
        /// Equal counts plus an empty Except mean both sides hold the same ids; for example, {1, 2}
        /// and {2, 1} match. Dictionary keys are unique, so this test is exact for tables and
        /// drivers, and for data links because they come from dictionary keys.
        /// </summary>
        public bool IsEqual(DeviceDataModelSnapshot snapshot)
        {
            if (snapshot == null) { return false; }
            bool result = true;

            if (DataLinks.Count != snapshot.DataLinks.Count ||
               DataLinks.Except(snapshot.DataLinks).Count() != 0)
            {
                result = false;
            }
            else if (Tables.Count != snapshot.Tables.Count ||
                     Tables.Keys.Except(snapshot.Tables.Keys).Count() != 0)
            {
                result = false;
            }
            else if (Drivers.Count != snapshot.Drivers.Count ||
                     Drivers.Keys.Except(snapshot.Drivers.Keys).Count() != 0)
            {
                result = false;
            }

            // Item comparison runs only after the id sets have matched. That is why the lookups by
            // key in the snapshot cannot throw KeyNotFoundException, and why the order in which
            // the dictionaries are enumerated does not matter.
            if (result)
            {
                for (int index = 0; index < DataLinks.Count; ++index)
                {
                    result &= snapshot.DataLinks.Contains(DataLinks[index]);
                    if (!result)
                    {
                        break;
                    }
                }
                if (result)
                {
                    foreach (KeyValuePair<ushort, TableSnapshot> table in Tables)
                    {
                        // A single table with a differing point makes the whole snapshot unequal,
                        // and the loop stops at that table.
                        result &= table.Value.IsEqual(snapshot.Tables[table.Key]);
                        if (!result)
                        {
                            break;
                        }
                    }
                }
                if (result)
                {
                    foreach (KeyValuePair<ushort, DriverSnapshot> driver in Drivers)
                    {
                        result &= driver.Value.IsEqual(snapshot.Drivers[driver.Key]);
                        if (!result)
                        {
                            break;
                        }
                    }
                }
            }
            return result;
        }
    }
}
