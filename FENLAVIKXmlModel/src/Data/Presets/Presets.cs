/*
 * Plain data classes that XmlSerializer reads and writes for named presets. Presets is the root:
 * it holds one array of table presets and one array of driver presets. Both kinds inherit a name,
 * a description and a list of ushort ids from the abstract Preset. TablePreset adds three float
 * arrays. Every class keeps a public parameterless constructor, which XmlSerializer needs to build
 * instances when it reads.
 */
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Data.Presets
{
    [XmlRoot("Preset")]
    public abstract class Preset
    {
        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Description")]
        public string Description { get; set; }

        /// <summary>
        /// The ids are written as child elements inside a CompatibleIds wrapper element. A null
        /// array is left out when written, not written as an empty list.
        /// </summary>
        [XmlArray("CompatibleIds")]
        public ushort[] CompatibleIds { get; set; }

        public Preset() { }
        /// <summary>
        /// The arrays are stored by reference, not copied, so later changes to the caller's array
        /// show up in the preset.
        /// </summary>
        public Preset(string name, string description, ushort[] compatibleIds)
        {
            Name = name;
            Description = description;
            CompatibleIds = compatibleIds;
        }
    }

    [XmlRoot("Presets")]
    public class Presets
    {
        /// <summary>
        /// Each array element is written inside its wrapper using the element type's name, so
        /// Tables and Drivers keep their entries apart.
        /// </summary>
        [XmlArray("Tables")]
        public TablePreset[] Tables { get; set; }

        [XmlArray("Drivers")]
        public DriverPreset[] Drivers { get; set; }

        public Presets() { }
        public Presets(TablePreset[] tables, DriverPreset[] drivers)
        {
            Tables = tables;
            Drivers = drivers;
        }
    }

    [XmlRoot("DriverPreset")]
    public class DriverPreset : Preset
    {
        public DriverPreset() : base() { }
        public DriverPreset(string name, string description, ushort[] compatibleId) : base(name, description, compatibleId) { }
    }

    [XmlRoot("TablePreset")]
    public class TablePreset : Preset
    {
        /// <summary>
        /// Input0, Input1 and Output are kept as separate arrays, and nothing here checks that
        /// their lengths agree.
        /// </summary>
        [XmlArray("Input0")]
        public float[] Input0 { get; set; }

        [XmlArray("Input1")]
        public float[] Input1 { get; set; }

        [XmlArray("Output")]
        public float[] Output { get; set; }

        public TablePreset() : base() { }
        public TablePreset(string name, string description, ushort[] compatibleId, float[] input0, float[] input1, float[] output) : base(name, description, compatibleId)
        {
            Input0 = input0;
            Input1 = input1;
            Output = output;
        }
    }
}
