/*
 * Holds one immutable histogram sample, pairing a time in seconds (double) with a single-precision
 * float value.
 */
namespace FENLAVIK.UI.Component.Widgets.Histograms
{
    public class HistogramValue
    {
        public double Seconds { get; }
        public float Value { get; }

        public HistogramValue(double seconds, float value)
        {
            Seconds = seconds;
            Value = value;
        }
    }
}
