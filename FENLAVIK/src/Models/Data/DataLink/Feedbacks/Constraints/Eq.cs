/*
 * Constraint that holds when the tested value exactly equals any entry of Value; an empty list
 * never holds.
 */
using System.Xml.Serialization;

namespace FENLAVIK.Models.Data.DataLink.Feedbacks.Constraints
{
    [XmlRoot(ElementName = "Eq")]
    public class Eq: ArrayEqualityConstraint
    {
        public override void Acknowledge()
        {
            Acknowledged = true;
        }

        public override bool IsValidFor(float val)
        {
            var result = false;
            foreach (var testVal in Value)
                if (testVal == val)
                    result = true;

            // A matching value clears an earlier acknowledgement, so Acknowledged survives only
            // while checks keep failing.
            if (Acknowledged && result)
                Acknowledged = false;

            return result;
        }
    }
}
