/*
 * Constraint that holds when the tested value exceeds a moving threshold, which starts at Value
 * and is reset to it whenever Value is assigned.
 */
using System.Xml.Serialization;

namespace FENLAVIK.Models.Data.DataLink.Feedbacks.Constraints
{
    [XmlRoot(ElementName="GtInc")]
    public class GtInc: Constraint
    {
        private float testVal;
        private float lastValidatedVal;

        private float value;

        [XmlAttribute(AttributeName = "Value")]
        public float Value
        {
            get => value;
            set
            {
                this.value = value;
                testVal = value;
            }
        }

        public override void Acknowledge()
        {
            Acknowledged = true;
            // Acknowledging moves the threshold to the last tested value: with Value 100, after
            // testing 120 and acknowledging, 110 fails and 130 passes; after testing 90, the
            // threshold drops to 90.
            testVal = lastValidatedVal;
        }

        public override bool IsValidFor(float val)
        {
            var result = val > testVal;

            if (Acknowledged && result)
                Acknowledged = false;

            lastValidatedVal = val;

            return result;
        }
    }
}
