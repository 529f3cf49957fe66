/*
 * One XML-mapped pair of a numeric value and its display text, loaded into DataLinkModel's lookup
 * table.
 */
namespace FENLAVIK.Models
{
    [System.Xml.Serialization.XmlRoot(ElementName = "TextValueModel")]
    public class TextValueModel
    {
        [System.Xml.Serialization.XmlElement(ElementName = "value")]
        public float Value { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "text")]
        public string Text { get; set; }
    }
}
