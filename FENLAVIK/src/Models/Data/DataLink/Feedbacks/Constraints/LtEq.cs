/*
 * Constraint that holds when the tested value is at most Value, so equality passes; a passing
 * check clears any earlier acknowledgement.
 */
using System.Xml.Serialization;

namespace FENLAVIK.Models.Data.DataLink.Feedbacks.Constraints
{
    [XmlRoot(ElementName="LtEq")]
    public class LtEq: ValueEqualityConstraint
    {
        public override void Acknowledge()
        {
            Acknowledged = true;
        }

        public override bool IsValidFor(float val)
        {
            var result = val <= Value;

            if (Acknowledged && result)
                Acknowledged = false;

            return result;
        }
    }
}
