/*
 * Base for constraints compared against a single float threshold, serialized as the Value
 * attribute.
 */
using System.Xml.Serialization;

namespace FENLAVIK.Models.Data.DataLink.Feedbacks.Constraints
{
    public abstract class ValueEqualityConstraint : Constraint
    {
        [XmlAttribute(AttributeName = "Value")]
        public float Value { get; set; }
    }
}
