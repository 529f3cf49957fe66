/*
 * Constraint that holds when the tested value is strictly less than Value, so 100 fails for Value
 * 100; a passing check clears any earlier acknowledgement.
 */
using System.Xml.Serialization;

namespace FENLAVIK.Models.Data.DataLink.Feedbacks.Constraints
{
    [XmlRoot(ElementName="Lt")]
    public class Lt: ValueEqualityConstraint
    {
        public override void Acknowledge()
        {
            Acknowledged = true;
        }

        public override bool IsValidFor(float val)
        {
            var result = val < Value;

            if (Acknowledged && result)
                Acknowledged = false;

            return result;
        }
    }
}
