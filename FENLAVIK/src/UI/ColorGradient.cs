/*
 * Maps numeric values onto a color ramp running from blue through cyan, green and yellow to red.
 * GetColor(double) computes the color for a fraction from 0 to 1. The float overload first
 * normalizes a value against a min/max range. It then looks the result up in an eleven-entry
 * table, which is built from the double overload on first use and shared with
 * GetGradientColorList.
 */
using System.Drawing;

namespace FENLAVIK.UI {
    public static class ColorGradient {
        private static int NumberOfStepsInGradient = 10;
        private static Color StartColor = Color.FromArgb(63, 12, 131);
        private static Color EndColor = Color.FromArgb(142, 176, 197);

        /// <summary>
        /// Holds NumberOfStepsInGradient + 1 colors, sampled at 0, 0.1, …, 1, so both ends of the
        /// ramp are included; null until the first lookup.
        /// </summary>
        private static Color[] GradientColors;

        public static Color GetColor(float value, float min, float max) {
            double range = max - min;
            double position = value - min;
            // A zero range (min == max) maps every value to the first color instead of dividing by
            // zero.
            double calc = range == 0 ? 0 : position / range;

            if (GradientColors == null) {
                GradientColors = new Color[NumberOfStepsInGradient + 1];
                FillGradientList();
            }

            // Truncation means only max or above reaches the last entry. For example, value 5 on
            // 0..10 gives calc 0.5 and index 5, which holds GetColor(0.5) = (0, 130, 0); values
            // outside min..max are clamped below.
            int index = (int)(calc * NumberOfStepsInGradient);

            if (index < 0) { index = 0; }
            else if (index >= GradientColors.Length) { index = GradientColors.Length - 1; }

            return GradientColors[index];
        }

        public static Color GetLighterColor(Color initial, int corrFactor) {
            // A corrFactor of 64 gives a factor near 0.5, halving each channel. Zero, and anything
            // from 128 up, give factor 1, so the color returns unchanged except that FromArgb(r,
            // g, b) makes it opaque.
            double factor = corrFactor / 255.0 * 2;

            factor = factor == 0 ? 1 : factor;
            factor = factor > 1 ? 1 : factor;

            int red = (int)(factor * initial.R);
            int green = (int)(factor * initial.G);
            int blue = (int)(factor * initial.B);

            return Color.FromArgb(red, green, blue);
        }

        public static Color[] GetGradientColorList() {
            if (GradientColors == null) {
                GradientColors = new Color[NumberOfStepsInGradient + 1];
                FillGradientList();
            }
            // The shared array itself is returned, so a caller's edits affect later
            // GetColor(float, ...) results.
            return GradientColors;
        }

        private static void FillGradientList() {
            for (int i = 0; i <= NumberOfStepsInGradient; i++) {
                Color color = GetColor((double)i / NumberOfStepsInGradient);
                GradientColors[i] = color;
            }
        }

        /// <summary>
        /// A piecewise-linear ramp in four quarters, with channels from 0..1 scaled to 0..180 for
        /// red and blue and 0..130 for green. For example, k = 0.625 falls in the third quarter:
        /// red 0.5, green 1, blue 0, giving (90, 130, 0).
        /// </summary>
        public static Color GetColor(double k) {
            if (k < 0) k = 0;
            if (k > 1) k = 1;

            double red = 0, green = 0, blue = 0;

            if (k < 0.25) {
                red = 0;
                green = 4 * k;
                blue = 1;
            } else if (k < 0.5) {
                red = 0;
                green = 1;
                blue = 1 - 4 * (k - 0.25);
            } else if (k < 0.75) {
                red = 4 * (k - 0.5);
                green = 1;
                blue = 0;
            } else {
                red = 1;
                green = 1 - 4 * (k - 0.75);
                blue = 0;
            }

            byte r = (byte)(red * (180 - 0) + 0);
            byte g = (byte)(green * (130 - 0) + 0);
            byte b = (byte)(blue * (180 - 0) + 0);

            return Color.FromArgb(r, g, b);
        }
    }
}
