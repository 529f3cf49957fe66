/*
 * Constraint that holds when the tested value is at least Value, so equality passes; a passing
 * check clears any earlier acknowledgement.
 */
using System.Xml.Serialization;

namespace FENLAVIK.Models.Data.DataLink.Feedbacks.Constraints
{
    [XmlRoot(ElementName="GtEq")]
    public class GtEq: ValueEqualityConstraint
    {
        public override void Acknowledge()
        {
            Acknowledged = true;
        }

        public override bool IsValidFor(float val)
        {
            var result = val >= Value;

            if (Acknowledged && result)
                Acknowledged = false;

            return result;
        }
    }
}
