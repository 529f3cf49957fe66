/*
 * Unit for analog readings in volts. FromRawTransformer scales the raw counts as value × 5 /
 * 65535, and ToRawTransformer applies the inverse. For example, 13107 raw gives 1.0 V.
 */
using FENLAVIK.Models.MeasurementUnits.Transformer;
using System.Xml.Serialization;

namespace FENLAVIK.Models.MeasurementUnits
{
    public class Volt : MeasurementUnit
    {
        /// <summary>
        /// The kind follows from the class, so XML serialization skips it.
        /// </summary>
        [XmlIgnore]
        public override MeasurementUnitType MeasurementUnitType
        {
            get { return MeasurementUnitType.Volt; }
        }

        public Volt()
        {
        }

        /// <summary>
        /// Dispatches to the transformer's Volt overload.
        /// </summary>
        public override float? Accept(IMeasurementUnitTransformer transformer, float value)
        {
            return transformer.Visit(this, value);
        }

        public override string ToString()
        {
            return "Volt";
        }

        /// <summary>
        /// All Volt instances are equal and hash alike; only the exact runtime type is compared.
        /// </summary>
        public override int GetHashCode()
        {
            return typeof(Volt).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj != null && typeof(Volt).Equals(obj.GetType());
        }


        public override string Name()
        {
            return ToString();
        }

        public override string Abbreviation()
        {
            return "V";
        }
    }
}
