/*
 * Converts presets in both directions between the XML preset model and the domain types.
 * Create(source) deserializes a whole file and converts each table and driver, skipping null
 * entries. The XML-to-domain table conversion checks the same axis shapes as
 * DataModelPresetFactory, while the domain-to-XML direction checks nothing. Unlike
 * DataModelPresetFactory, a single-entry second axis is kept here, so a 16-by-1 XML table is
 * rejected.
 */
using FENLAVIK.IO;
using FENLAVIK.Util.Xml;
using System;
using System.Linq;

namespace FENLAVIK.Models.Presets
{
    /// <summary>
    /// Constructions objects from their unserialized preset models, or
    /// serializing them to be used elsewhere.
    /// </summary>
    public class XmlPresetFactory
    {
        private static int EMPTY = 0;
        private static int TINY = 2;
        private static int HALF = 8;
        private static int SMALL = 16;
        private static int BIG = 32;



        public static IPresets Create(ISource source)
        {
            // The stream is disposed both on return and when a conversion throws.
            using (var stream = source.Open())
            {
                var xpresets = XmlHelper.CreateObject<Xml.Model.Data.Presets.Presets>(stream);

                // A null deserialization result gives null rather than an empty collection.
                if (xpresets == null)
                    return null;

                var presetTables = new System.Collections.Generic.List<ITablePreset>();
                var presetDrivers = new System.Collections.Generic.List<IDriverPreset>();

                if (xpresets.Tables != null)
                {
                    foreach (var xtable in xpresets.Tables)
                    {
                        var preset = Create(xtable);

                        if (preset != null)
                            presetTables.Add(preset);
                    }
                }

                if (xpresets.Drivers != null)
                {
                    foreach (var xdriver in xpresets.Drivers)
                    {
                        var preset = Create(xdriver);

                        if (preset != null)
                            presetDrivers.Add(preset);
                    }
                }

                return new Presets(source, presetTables.ToArray(), presetDrivers.ToArray());
            }
        }

        /// <summary>
        /// Translate XML table presets to their programmatic type
        /// </summary>
        public static ITablePreset Create(Xml.Model.Data.Presets.TablePreset tablePreset)
        {
            if (tablePreset == null)
                return null;

            var input0 = tablePreset.Input0?.ToArray() ?? new float[0];
            var input1 = tablePreset.Input1?.ToArray() ?? new float[0];
            var output = tablePreset.Output?.ToArray() ?? new float[0];
            // Unlike the data-model path, compatible ids come from the file, so a preset can list
            // several.
            var compatibleIds = tablePreset.CompatibleIds?.ToArray() ?? new ushort[0];

            // Accepted shapes are one axis of 2, 16 or 32 points, or a square of 8x8, 16x16 or
            // 32x32. Output length is not checked.
            if ((input0.Length == TINY && input1.Length == EMPTY)
              || (input0.Length == SMALL && input1.Length == EMPTY)
              || (input0.Length == BIG && input1.Length == EMPTY)
              || (input0.Length == HALF && input1.Length == HALF)
              || (input0.Length == SMALL && input1.Length == SMALL)
              || (input0.Length == BIG && input1.Length == BIG))
            {
                return new TablePreset(tablePreset.Name, tablePreset.Description, compatibleIds, input0, input1, output);
            }
            else
            {
                // This propagates out of Create(source), so one bad table fails the whole file.
                throw new Exception("Invalid table");
            }
        }

        /// <summary>
        /// Translate XML driver presets to their programmatic type
        /// </summary>
        public static IDriverPreset Create(Xml.Model.Data.Presets.DriverPreset driverPreset)
        {
            if (driverPreset == null)
                return null;

            // Missing compatible ids become an empty array.
            var compatibleIds = driverPreset.CompatibleIds?.ToArray() ?? new ushort[0];
            return new DriverPreset(driverPreset.Name, driverPreset.Description, compatibleIds);
        }

        /// <summary>
        /// Translate preset data structure to XML type.
        /// </summary>
        public static Xml.Model.Data.Presets.Presets Create(IPresets presets)
        {
            // Null gives null. Null Tables or Drivers arrays and null elements are left out of the
            // XML result.
            if (presets == null)
                return null;

            var xtables = new System.Collections.Generic.List<Xml.Model.Data.Presets.TablePreset>();
            var xdrivers = new System.Collections.Generic.List<Xml.Model.Data.Presets.DriverPreset>();

            if (presets.Tables != null)
            {
                foreach (var table in presets.Tables)
                {
                    var xtable = Create(table);
                    if (xtable != null)
                        xtables.Add(xtable);
                }
            }

            if (presets.Drivers != null)
            {
                foreach (var driver in presets.Drivers)
                {
                    var xdriver = Create(driver);
                    if (xdriver != null)
                        xdrivers.Add(xdriver);
                }
            }

            return new Xml.Model.Data.Presets.Presets(xtables.ToArray(), xdrivers.ToArray());
        }

        /// <summary>
        /// Translate preset to XML type for serialization
        /// </summary>
        public static Xml.Model.Data.Presets.TablePreset Create(ITablePreset tablePreset)
        {
            if (tablePreset == null)
                return null;

            // ToArray copies each array, so the XML object shares no arrays with the preset.
            var input0 = tablePreset.Input0?.ToArray() ?? new float[0];
            var input1 = tablePreset.Input1?.ToArray() ?? new float[0];
            var output = tablePreset.Output?.ToArray() ?? new float[0];
            var compatibleIds = tablePreset.CompatibleIds?.ToArray() ?? new ushort[0];

            // Null names and descriptions become empty strings before serialization.
            return new Xml.Model.Data.Presets.TablePreset(tablePreset.Name ?? string.Empty, tablePreset.Description ?? string.Empty, compatibleIds, input0, input1, output);
        }

        /// <summary>
        /// Translate preset to XML type for serialization. 
        /// </summary>
        public static Xml.Model.Data.Presets.DriverPreset Create(IDriverPreset driverPreset)
        {
            if (driverPreset == null)
                return null;

            var compatibleIds = driverPreset.CompatibleIds?.ToArray() ?? new ushort[0];

            return new Xml.Model.Data.Presets.DriverPreset(driverPreset.Name ?? string.Empty, driverPreset.Description ?? string.Empty, compatibleIds);
        }
    }
}
