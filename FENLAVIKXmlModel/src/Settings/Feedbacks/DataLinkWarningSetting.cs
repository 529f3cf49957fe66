/*
 * Holds one warning setting as child elements for XmlSerializer, keyed by numeric DataId, with an
 * on/off flag, limits, and display text.
 */
#nullable disable
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Settings.Feedbacks;

public class DataLinkWarningSetting {

    [XmlElement("DataId")]
    public ushort DataId { get; set; }

    [XmlElement("Enabled")]
    public bool Enabled { get; set; }

    /// <summary>
    /// Both limits stay raw strings; nothing here parses them as numbers.
    /// </summary>
    [XmlElement("MinWarning")]
    public string MinWarning { get; set; }

    [XmlElement("MaxWarning")]
    public string MaxWarning { get; set; }

    [XmlElement("Name")]
    public string Name { get; set; }

    [XmlElement("Unit")]
    public string Unit { get; set; }

    [XmlElement("Category")]
    public string Category { get; set; }
}
