using FENLAVIK.Models.MeasurementUnits.Transformer;
using System.Xml.Serialization;

namespace FENLAVIK.Models.MeasurementUnits
{
    /// <summary>
    /// A unit a stored value can be shown in; the transformers convert per unit.
    /// </summary>
    public abstract class MeasurementUnit
    {
        /// <summary>
        /// Derived from the class, so it is not written to XML.
        /// </summary>
        [XmlIgnore]
        public abstract MeasurementUnitType MeasurementUnitType { get; }

        /// <summary>
        /// Dispatches to the transformer's overload for this unit.
        /// </summary>
        public abstract float? Accept(IMeasurementUnitTransformer transformer, float value);

        public abstract string Name();

        public abstract string Abbreviation();

        /// <summary>
        /// The name in brackets with a leading space, e.g. " (Volt)", for appending to a label.
        /// </summary>
        public string NameWithBrackets()
        {
            return " (" + Name() + ")";
        }
    }
}
