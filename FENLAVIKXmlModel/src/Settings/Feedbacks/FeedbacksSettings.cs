using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Settings.Feedbacks
{
    /// <summary>
    /// Feedbacks settings.
    /// </summary>
    [XmlRoot("FeedbacksSettings")]
    public class FeedbacksSettings
    {
        /// <summary>
        /// Gets or sets the delay time in milliseconds.
        /// </summary>
        /// <value>The delay.</value>
        [XmlElement("Delay")]
        public int Delay { get; set; }

        /// <summary>
        /// The user's data link warning thresholds; a file without the element reads as none.
        /// </summary>
        [XmlArray("DataLinkWarnings"), XmlArrayItem("DataLinkWarning")]
        public DataLinkWarningSetting[] DataLinkWarnings { get; set; }
    }
}
