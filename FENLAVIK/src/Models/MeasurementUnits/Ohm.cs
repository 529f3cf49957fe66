/*
 * Unit for resistance. The transformers return the value unchanged both ways, so the stored value
 * is read and written as ohms.
 */
using FENLAVIK.Models.MeasurementUnits.Transformer;
using System.Xml.Serialization;

namespace FENLAVIK.Models.MeasurementUnits
{
    public class Ohm : MeasurementUnit
    {
        /// <summary>
        /// The kind follows from the class, so XML serialization skips it.
        /// </summary>
        [XmlIgnore]
        public override MeasurementUnitType MeasurementUnitType
        {
            get { return MeasurementUnitType.Ohm; }
        }

        public Ohm()
        {
        }

        /// <summary>
        /// Dispatches to the transformer's Ohm overload.
        /// </summary>
        public override float? Accept(IMeasurementUnitTransformer transformer, float value)
        {
            return transformer.Visit(this, value);
        }

        public override string ToString()
        {
            return "Ohm";
        }

        /// <summary>
        /// Equality and hash depend only on the exact runtime type, so all Ohm instances match each
        /// other and a subclass does not.
        /// </summary>
        public override int GetHashCode()
        {
            return typeof(Ohm).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj != null && typeof(Ohm).Equals(obj.GetType());
        }


        public override string Name()
        {
            return ToString();
        }

        public override string Abbreviation()
        {
            return "Ω";
        }
    }
}
