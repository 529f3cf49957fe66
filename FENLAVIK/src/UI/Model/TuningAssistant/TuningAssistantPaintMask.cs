using System;

namespace FENLAVIK.UI.Model.TuningAssistant
{
    /// <summary>
    /// A weight from 0 to 1 per table cell, painted with the heatmap brush. It limits where
    /// suggestions are applied and scales how much of each is applied.
    /// </summary>
    public class TuningAssistantPaintMask
    {
        /// <summary>
        /// Weights at or below this count as unpainted.
        /// </summary>
        public const double PaintedThreshold = 0.01;

        private readonly double[,] weights;

        public int Rows { get; }

        public int Cols { get; }

        public TuningAssistantPaintMask(int rows, int cols)
        {
            Rows = rows;
            Cols = cols;
            weights = new double[rows, cols];
        }

        public bool HasPaint
        {
            get
            {
                foreach (double weight in weights)
                {
                    if (weight > PaintedThreshold)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void Clear()
        {
            Array.Clear(weights, 0, weights.Length);
        }

        public double GetWeight(int row, int col)
        {
            return row >= 0 && row < Rows && col >= 0 && col < Cols ? weights[row, col] : 0d;
        }

        public void SetWeight(int row, int col, double weight)
        {
            if (row >= 0 && row < Rows && col >= 0 && col < Cols)
            {
                weights[row, col] = Math.Max(0d, Math.Min(1d, weight));
            }
        }

        public bool IsCompatible(int rows, int cols)
        {
            return Rows == rows && Cols == cols;
        }
    }
}
