namespace FENLAVIK.Models.MeasurementUnits.Transformer
{
    /// <summary>
    /// Converts a stored value into the given unit for display. Stored values are raw counts for
    /// analog readings, kPa for pressure and °C for temperature.
    /// </summary>
    public class FromRawTransformer : IMeasurementUnitTransformer
    {
        /// <summary>
        /// Analog readings use the full 16-bit raw range for 0 to 5 V.
        /// </summary>
        internal const float AnalogRawFullScale = 65535f;
        internal const float AnalogVoltsFullScale = 5f;
        internal const float PsiPerKPa = 0.1450377f;

        /// <summary>
        /// Stored for the callers; no conversion here depends on it yet.
        /// </summary>
        public bool CheckBoundaries { get; }

        public FromRawTransformer(bool checkBoundaries)
        {
            CheckBoundaries = checkBoundaries;
        }

        public float? Visit(Raw unit, float value)
        {
            return value;
        }

        public float? Visit(Volt unit, float value)
        {
            return value * AnalogVoltsFullScale / AnalogRawFullScale;
        }

        /// <summary>
        /// No pull-up resistance is known, so the stored value is taken as ohms already.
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
            return value * PsiPerKPa;
        }

        public float? Visit(Celsius unit, float value)
        {
            return value;
        }

        public float? Visit(Fahrenheit unit, float value)
        {
            return value * 9f / 5f + 32f;
        }
    }
}
