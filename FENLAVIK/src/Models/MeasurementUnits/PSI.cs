/*
 * Unit for pressure in pounds per square inch. It is converted from stored kPa by multiplying by
 * 0.1450377 and back by dividing: 100 kPa shows as 14.50377 PSI.
 */
using FENLAVIK.Models.MeasurementUnits.Transformer;
using System.Xml.Serialization;

namespace FENLAVIK.Models.MeasurementUnits
{
    public class PSI : MeasurementUnit
    {
        /// <summary>
        /// The kind follows from the class, so XML serialization skips it.
        /// </summary>
        [XmlIgnore]
        public override MeasurementUnitType MeasurementUnitType
        {
            get { return MeasurementUnitType.PSI; }
        }

        public PSI()
        {
        }

        /// <summary>
        /// Dispatches to the transformer's PSI overload.
        /// </summary>
        public override float? Accept(IMeasurementUnitTransformer transformer, float value)
        {
            return transformer.Visit(this, value);
        }

        public override string ToString()
        {
            return "PSI";
        }

        /// <summary>
        /// All PSI instances are equal and hash alike; only the exact runtime type is compared.
        /// </summary>
        public override int GetHashCode()
        {
            return typeof(PSI).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj != null && typeof(PSI).Equals(obj.GetType());
        }


        public override string Name()
        {
            return ToString();
        }

        public override string Abbreviation()
        {
            return "PSI";
        }
    }
}
