using FENLAVIK.Models.Data.Table;
using System;

namespace FENLAVIK.UI.Model.TuningAssistant
{
    /// <summary>
    /// Suggestions for each cell of a VE table from a CSV log. Each log row is shared between the
    /// four cells around its RPM (column axis) and load (row axis); its correction is the measured
    /// AFR or lambda over the target, so a lean row asks for more fuel.
    /// </summary>
    public class TuningAnalysisResult
    {
        /// <summary>
        /// Changes smaller than this, in percent, are not applied.
        /// </summary>
        public const double DeadbandPercent = 0.5;

        private readonly TuningSuggestion[,] suggestions;

        public TableModel VeTable { get; }

        /// <summary>
        /// Log rows that fell inside the table and had usable values.
        /// </summary>
        public int RowsUsed { get; }

        public int RowsSkipped { get; }

        private TuningAnalysisResult(TableModel veTable, TuningSuggestion[,] suggestions, int rowsUsed, int rowsSkipped)
        {
            VeTable = veTable;
            this.suggestions = suggestions;
            RowsUsed = rowsUsed;
            RowsSkipped = rowsSkipped;
        }

        /// <summary>
        /// Null outside the table or where no log row landed.
        /// </summary>
        public TuningSuggestion GetSuggestion(int row, int col)
        {
            if (row < 0 || col < 0 || row >= suggestions.GetLength(0) || col >= suggestions.GetLength(1))
            {
                return null;
            }
            return suggestions[row, col];
        }

        /// <summary>
        /// target is in the unit of the measured column. Rows outside the table's axes, or with a
        /// missing or non-positive value, are skipped.
        /// </summary>
        public static TuningAnalysisResult Analyse(TuningAssistantCsvLog log, int rpmColumn, int loadColumn, int measurementColumn,
            TableModel veTable, double target, double minimumHits)
        {
            int rows = veTable.Rows;
            int cols = veTable.Cols;
            float[] rpmAxis = veTable.Input0.ToArray();
            float[] loadAxis = veTable.Input1.ToArray();

            var weightSum = new double[rows, cols];
            var factorSum = new double[rows, cols];
            var factorSquareSum = new double[rows, cols];
            int used = 0;
            int skipped = 0;

            for (int i = 0; i < log.RowCount; i++)
            {
                if (!log.TryGetValue(i, rpmColumn, out double rpm)
                    || !log.TryGetValue(i, loadColumn, out double load)
                    || !log.TryGetValue(i, measurementColumn, out double measured)
                    || measured <= 0d || target <= 0d
                    || !TryAxisPosition(rpmAxis, cols, rpm, out double colPosition)
                    || !TryAxisPosition(loadAxis, rows, load, out double rowPosition))
                {
                    skipped++;
                    continue;
                }

                double factor = measured / target;
                int col0 = (int)Math.Floor(colPosition);
                int row0 = (int)Math.Floor(rowPosition);
                double fx = colPosition - col0;
                double fy = rowPosition - row0;
                int col1 = Math.Min(col0 + 1, cols - 1);
                int row1 = Math.Min(row0 + 1, rows - 1);

                Add(row0, col0, (1 - fx) * (1 - fy));
                Add(row0, col1, fx * (1 - fy));
                Add(row1, col0, (1 - fx) * fy);
                Add(row1, col1, fx * fy);
                used++;

                void Add(int row, int col, double weight)
                {
                    if (weight <= 0d)
                    {
                        return;
                    }
                    weightSum[row, col] += weight;
                    factorSum[row, col] += weight * factor;
                    factorSquareSum[row, col] += weight * factor * factor;
                }
            }

            var suggestions = new TuningSuggestion[rows, cols];
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    double hits = weightSum[row, col];
                    if (hits <= 0d)
                    {
                        continue;
                    }

                    double meanFactor = factorSum[row, col] / hits;
                    double variance = Math.Max(0d, factorSquareSum[row, col] / hits - meanFactor * meanFactor);
                    double spreadPercent = Math.Sqrt(variance) * 100d;
                    double percentChange = (meanFactor - 1d) * 100d;
                    // Half confidence at the minimum hit count; a spread of 10% halves it again.
                    double confidence = hits / (hits + Math.Max(1d, minimumHits)) / (1d + spreadPercent / 10d);
                    bool eligible = hits >= minimumHits && Math.Abs(percentChange) >= DeadbandPercent;
                    suggestions[row, col] = new TuningSuggestion(hits, percentChange, confidence, eligible);
                }
            }

            return new TuningAnalysisResult(veTable, suggestions, used, skipped);
        }

        /// <summary>
        /// Fractional index of value on a rising axis, e.g. 1.5 for 15 on {0, 10, 20}. False when
        /// the value lies outside the axis.
        /// </summary>
        private static bool TryAxisPosition(float[] axis, int count, double value, out double position)
        {
            position = 0d;
            if (count <= 1 || axis.Length < count)
            {
                return count == 1;
            }
            if (value < axis[0] || value > axis[count - 1])
            {
                return false;
            }

            for (int i = 1; i < count; i++)
            {
                if (value <= axis[i])
                {
                    double span = axis[i] - axis[i - 1];
                    position = span > 0d ? (i - 1) + (value - axis[i - 1]) / span : i;
                    return true;
                }
            }
            position = count - 1;
            return true;
        }
    }
}
