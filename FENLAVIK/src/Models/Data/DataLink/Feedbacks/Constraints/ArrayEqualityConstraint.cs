/*
 * Base for constraints that test a value against a list of floats, serialized as the Value
 * attribute.
 */
using System.Xml.Serialization;

namespace FENLAVIK.Models.Data.DataLink.Feedbacks.Constraints
{
    public abstract class ArrayEqualityConstraint : Constraint
    {
        [XmlAttribute(AttributeName = "Value")]
        public float[] Value { get; set; } = new float[0];
    }
}
