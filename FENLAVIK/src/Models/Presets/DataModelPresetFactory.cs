/*
 * Turns the device's table and driver models into presets and bundles them into a Presets for a
 * source. Each preset is compatible only with its model's own Id and uses the model name as both
 * name and description. Null models are skipped, but a table with an unsupported axis shape throws
 * and aborts the whole Create.
 */
using FENLAVIK.IO;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.Models.Presets
{
    /// <summary>
    /// Constructs presets and whole collections from this project's data model
    /// </summary>
    public class DataModelPresetFactory
    {
        private static int EMPTY = 0;
        private static int TINY = 2;
        private static int HALF = 8;
        private static int SMALL = 16;
        private static int BIG = 32;

        public static IPresets Create(ISource source, TableModel[] tableModels, DriverModel[] driverModels)
        {
            System.Collections.Generic.List<ITablePreset> presetTables = new System.Collections.Generic.List<ITablePreset>();
            System.Collections.Generic.List<IDriverPreset> presetDrivers = new System.Collections.Generic.List<IDriverPreset>();

            // A null array gives a Presets with no entries of that kind.
            if (tableModels != null)
            {
                foreach (var tableModel in tableModels)
                {
                    ITablePreset preset = CreatePreset(tableModel);

                    if (preset != null)
                        presetTables.Add(preset);
                }
            }

            if (driverModels != null)
            {
                foreach (var driverModel in driverModels)
                {
                    IDriverPreset preset = CreatePreset(driverModel);

                    if (preset != null)
                        presetDrivers.Add(preset);
                }
            }

            return new Presets(source, presetTables.ToArray(), presetDrivers.ToArray());
        }

        public static ITablePreset CreatePreset(TableModel tableModel)
        {
            if (tableModel == null)
                return null;

            float[] input0 = tableModel.Input0?.ToArray() ?? new float[0];
            float[] input1 = tableModel.Input1?.ToArray() ?? new float[0];
            // This means a 16-by-1 table is accepted as a one-axis table of 16 points.
            if (input1.Length == 1)
                input1 = new float[0]; // a single-entry second axis counts as none
            float[] output = tableModel.Output?.ToArray() ?? new float[0];
            ushort[] compatibleIds = new ushort[] { tableModel.Id };

            // Accepted shapes are one axis of 2, 16 or 32 points, or a square of 8x8, 16x16 or
            // 32x32. Output length is not checked.
            if ((input0.Length == TINY && input1.Length == EMPTY)
              || (input0.Length == SMALL && input1.Length == EMPTY)
              || (input0.Length == BIG && input1.Length == EMPTY)
              || (input0.Length == HALF && input1.Length == HALF)
              || (input0.Length == SMALL && input1.Length == SMALL)
              || (input0.Length == BIG && input1.Length == BIG))
            {
                return new TablePreset(tableModel.Name, tableModel.Name, compatibleIds, input0, input1, output);
            }
            else
            {
                throw new System.Exception("Invalid table");
            }
        }

        public static IDriverPreset CreatePreset(DriverModel driverModel)
        {
            if (driverModel == null)
                return null;

            // Driver presets need no shape check.
            ushort[] compatibleIds = new ushort[] { driverModel.Id };
            return new DriverPreset(driverModel.Name, driverModel.Name, compatibleIds);
        }
    }
}
