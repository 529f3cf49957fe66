/*
 * Maps a ReleaseNotes XML root for XmlSerializer: each repeated Release element becomes a
 * ReleaseNotesEntry with Version and Date attributes, and its Note children become ReleaseNote
 * items.
 */
#nullable disable
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Help;

[XmlRoot("ReleaseNotes", Namespace = "", IsNullable = false)]
public class ReleaseNotesDocument
{
    [XmlElement(ElementName = "Release", Type = typeof(ReleaseNotesEntry))]
    public ReleaseNotesEntry[] Releases { get; set; }
}

public class ReleaseNotesEntry
{
    [XmlAttribute]
    public string Version { get; set; }

    [XmlAttribute]
    public string Date { get; set; }

    [XmlElement(ElementName = "Note", Type = typeof(ReleaseNote))]
    public ReleaseNote[] Notes { get; set; }
}

public class ReleaseNote
{
    /// <summary>
    /// A Note without this attribute deserializes with Highlight false.
    /// </summary>
    [XmlAttribute]
    public bool Highlight { get; set; }

    [XmlText]
    public string Text { get; set; }
}
