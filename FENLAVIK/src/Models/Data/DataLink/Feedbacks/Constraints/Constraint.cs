/*
 * Base for all feedback constraints: a value test plus an acknowledgement flag that only
 * subclasses can change.
 */
using System.Xml.Serialization;

namespace FENLAVIK.Models.Data.DataLink.Feedbacks.Constraints
{
    public abstract class Constraint: IConstraint
    {
        [XmlIgnore]
        public bool Acknowledged { get; protected set; }

        public abstract bool IsValidFor(float value);

        public abstract void Acknowledge();
    }
}
