/*
 * Holds an index and a visibility flag, stored in XML under element names that match the property
 * names.
 */
using System.Xml.Serialization;
namespace FENLAVIK.Models.Data.Driver.Input
{
    [XmlRoot(nameof(LinkConfig))]
    public class LinkConfig
    {
        [XmlElement(nameof(Index))]
        public int Index { get; set; }
        [XmlElement(nameof(Visible))]
        public bool Visible { get; set; }
    }
}
