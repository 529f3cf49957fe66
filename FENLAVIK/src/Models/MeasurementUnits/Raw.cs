/*
 * Unit that shows the stored value as it is. Both transformers return the value unchanged, so no
 * conversion takes place in either direction.
 */
using FENLAVIK.Models.MeasurementUnits.Transformer;
using System.Xml.Serialization;

namespace FENLAVIK.Models.MeasurementUnits
{
    public class Raw : MeasurementUnit
    {
        /// <summary>
        /// The kind follows from the class, so XML serialization skips it.
        /// </summary>
        [XmlIgnore]
        public override MeasurementUnitType MeasurementUnitType
        {
            get { return MeasurementUnitType.Raw; }
        }

        public Raw()
        {
        }

        /// <summary>
        /// Dispatches to the transformer's Raw overload.
        /// </summary>
        public override float? Accept(IMeasurementUnitTransformer transformer, float value)
        {
            return transformer.Visit(this, value);
        }

        public override string ToString()
        {
            return "Raw";
        }

        /// <summary>
        /// Any two Raw instances are equal and hash the same, since only the exact runtime type is
        /// compared; a subclass is not equal.
        /// </summary>
        public override int GetHashCode()
        {
            return typeof(Raw).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj != null && typeof(Raw).Equals(obj.GetType());
        }


        public override string Name()
        {
            return ToString();
        }

        public override string Abbreviation()
        {
            return "";
        }
    }
}
