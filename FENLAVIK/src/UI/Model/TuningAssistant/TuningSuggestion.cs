namespace FENLAVIK.UI.Model.TuningAssistant
{
    /// <summary>
    /// The suggested change of one table cell, from the log rows that fell near it.
    /// </summary>
    public class TuningSuggestion
    {
        /// <summary>
        /// Sum of the cell's share of each log row; a row right on the cell adds 1.
        /// </summary>
        public double WeightedHitCount { get; }

        /// <summary>
        /// Change of the cell value in percent, for example +4 for 4% more fuel.
        /// </summary>
        public double PercentChange { get; }

        /// <summary>
        /// 0 to 1; grows with the hit count and shrinks as the rows disagree.
        /// </summary>
        public double Confidence { get; }

        /// <summary>
        /// Enough hits and a change larger than the deadband, so it is applied.
        /// </summary>
        public bool Eligible { get; }

        public TuningSuggestion(double weightedHitCount, double percentChange, double confidence, bool eligible)
        {
            WeightedHitCount = weightedHitCount;
            PercentChange = percentChange;
            Confidence = confidence;
            Eligible = eligible;
        }
    }
}
