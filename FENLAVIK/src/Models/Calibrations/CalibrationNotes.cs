using System.Xml.Serialization;

namespace FENLAVIK.Models.Calibrations
{
    /// <summary>
    /// Free text saved with a calibration, in its CalibrationNotes element.
    /// </summary>
    [XmlRoot("CalibrationNotes")]
    public class CalibrationNotes
    {
        [XmlElement("Text")]
        public string Text { get; set; } = string.Empty;

        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(Text);
        }
    }
}
