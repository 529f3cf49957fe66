/*
 * Base for feedback levels: a set of constraints that must all hold for a value, plus an
 * acknowledgement state spread across them. Subclasses add only visitor dispatch, and INACTIVE and
 * DEFAULT are single shared instances.
 */
using System.Xml.Serialization;
using FENLAVIK.Models.Data.DataLink.Feedbacks.Constraints;

namespace FENLAVIK.Models.Data.DataLink.Feedbacks
{
    [XmlRoot("Feedback")]
    public abstract class Feedback : IFeedback
    {
        #region Feedback object properties

        public static readonly Inactive INACTIVE = new Inactive();

        public static readonly Default DEFAULT = new Default();

        [XmlArray("Constraints"),
         XmlArrayItem(typeof(Eq)),
         XmlArrayItem(typeof(Gt)),
         XmlArrayItem(typeof(GtEq)),
         XmlArrayItem(typeof(GtInc)),
         XmlArrayItem(typeof(Lt)),
         XmlArrayItem(typeof(LtEq))]
        public Constraint[] Constraints { get; set; }

        [XmlAttribute("Flashing")]
        public bool Flashing { get; set; }
        #endregion

        public virtual bool IsValidFor(float val)
        {
            // Null or empty constraints always pass; evaluation stops at the first failure, so
            // later constraints are not tested, and their acknowledgement and GtInc state are not
            // updated for this value.
            var valid = true;

            if (Constraints != null)
                foreach (Constraint cstr in Constraints)
                    if (!cstr.IsValidFor(val))
                    {
                        valid = false;
                        break;
                    }

            return valid;
        }

        [XmlIgnore]
        public bool Acknowledged
        {
            get
            {
                // True when every constraint is acknowledged, and also when there are none.
                bool acknowledged = true;
                if (Constraints != null)
                    foreach (Constraint cstr in Constraints)
                        acknowledged &= cstr.Acknowledged;

                return acknowledged;
            }
        }

        public virtual void Acknowledge()
        {
            if (Constraints != null)
                foreach (Constraint cstr in Constraints) cstr.Acknowledge();
        }

        public abstract T Accept<T>(IFeedbackVisitor<T> visitor);
    }
}
