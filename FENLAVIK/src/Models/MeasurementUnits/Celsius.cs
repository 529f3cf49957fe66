/*
 * Unit for temperatures in degrees Celsius. Temperatures are stored in °C, so both transformers
 * return the value unchanged for this unit.
 */
using FENLAVIK.Models.MeasurementUnits.Transformer;
using System.Xml.Serialization;

namespace FENLAVIK.Models.MeasurementUnits
{
    public class Celsius : MeasurementUnit
    {
        /// <summary>
        /// The kind follows from the class itself, so it is left out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public override MeasurementUnitType MeasurementUnitType
        {
            get { return MeasurementUnitType.Celsius; }
        }

        public Celsius()
        {
        }

        /// <summary>
        /// Dispatches to the transformer's Celsius overload.
        /// </summary>
        public override float? Accept(IMeasurementUnitTransformer transformer, float value)
        {
            return transformer.Visit(this, value);
        }

        public override string ToString()
        {
            return "Celsius";
        }

        /// <summary>
        /// Equality goes by exact runtime type: every Celsius equals every other Celsius, a
        /// subclass does not, and the hash is the type's hash to match.
        /// </summary>
        public override int GetHashCode()
        {
            return typeof(Celsius).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj != null && typeof(Celsius).Equals(obj.GetType());
        }


        public override string Name()
        {
            return ToString();
        }

        public override string Abbreviation()
        {
            return "°C";
        }
    }
}
