namespace FENLAVIK.Models.MeasurementUnits.Transformer
{
    /// <summary>
    /// Converts a value entered in the given unit back into the stored value; the inverse of
    /// FromRawTransformer.
    /// </summary>
    public class ToRawTransformer : IMeasurementUnitTransformer
    {
        /// <summary>
        /// Stored for the callers; no conversion here depends on it yet.
        /// </summary>
        public bool CheckBoundaries { get; }

        public ToRawTransformer(bool checkBoundaries)
        {
            CheckBoundaries = checkBoundaries;
        }

        public float? Visit(Raw unit, float value)
        {
            return value;
        }

        public float? Visit(Volt unit, float value)
        {
            return value * FromRawTransformer.AnalogRawFullScale / FromRawTransformer.AnalogVoltsFullScale;
        }

        /// <summary>
        /// No pull-up resistance is known, so ohms are stored as they are.
        /// </summary>
        public float? Visit(Ohm unit, float value)
        {
            return value;
        }

        public float? Visit(KPa unit, float value)
        {
            return value;
        }

        public float? Visit(PSI unit, float value)
        {
            return value / FromRawTransformer.PsiPerKPa;
        }

        public float? Visit(Celsius unit, float value)
        {
            return value;
        }

        public float? Visit(Fahrenheit unit, float value)
        {
            return (value - 32f) * 5f / 9f;
        }
    }
}
