/*
 * Feedback variant for the alarm level; it adds only visitor dispatch to the constraint logic of
 * Feedback.
 */
using System.Xml.Serialization;
using FENLAVIK.Models.Data.DataLink.Feedbacks.Constraints;

namespace FENLAVIK.Models.Data.DataLink.Feedbacks
{
    [XmlRoot("Alarm")]
    public class Alarm : Feedback
    {
        public override T Accept<T>(IFeedbackVisitor<T> visitor) => visitor.Visit(this);
    }
}
