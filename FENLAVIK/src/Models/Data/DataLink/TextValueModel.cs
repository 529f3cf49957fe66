/*
 * Pairs a float value with its display text, mapped to the XML elements "value" and "text".
 */
using System.Xml.Serialization;

namespace FENLAVIK.Models.Data.DataLink
{
    [XmlRoot(ElementName = "TextValueModel")]
    public class TextValueModel
    {
        [XmlElement(ElementName = "value")]
        public float Value { get; set; }
        [XmlElement(ElementName = "text")]
        public string Text { get; set; }
    }
}
