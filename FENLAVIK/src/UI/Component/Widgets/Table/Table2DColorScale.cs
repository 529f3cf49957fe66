/*
 * Maps a value between a minimum and maximum onto a five-colour heat gradient, blending linearly
 * between neighbouring theme colours across four equal quarters of the range.
 */
using System;
using System.Drawing;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    internal static class Table2DColorScale
    {
        public static Color GetColor(float value, float min, float max)
        {
            // When all values are nearly equal, the division below would be unusable, so the
            // middle colour is returned.
            if (Math.Abs(max - min) < 0.0001f)
            {
                return Theme.TwoDHeatMid;
            }

            // Out-of-range values clamp to the end colours; e.g. value 30 with min 10 and max 50
            // gives a ratio of 0.5, which falls in the third quarter and blends by 0, returning
            // TwoDHeatMid.
            float ratio = Math.Max(0f, Math.Min(1f, (value - min) / (max - min)));
            if (ratio < 0.25f)
            {
                return Blend(Theme.TwoDHeatLow, Theme.TwoDHeatMidLow, ratio / 0.25f);
            }

            if (ratio < 0.50f)
            {
                return Blend(Theme.TwoDHeatMidLow, Theme.TwoDHeatMid, (ratio - 0.25f) / 0.25f);
            }

            if (ratio < 0.75f)
            {
                return Blend(Theme.TwoDHeatMid, Theme.TwoDHeatMidHigh, (ratio - 0.50f) / 0.25f);
            }

            return Blend(Theme.TwoDHeatMidHigh, Theme.TwoDHeatHigh, (ratio - 0.75f) / 0.25f);
        }

        private static Color Blend(Color from, Color to, float amount)
        {
            amount = Math.Max(0f, Math.Min(1f, amount));
            // Channels are truncated rather than rounded, and the result is fully opaque.
            int red = (int)(from.R + (to.R - from.R) * amount);
            int green = (int)(from.G + (to.G - from.G) * amount);
            int blue = (int)(from.B + (to.B - from.B) * amount);
            return Color.FromArgb(red, green, blue);
        }
    }
}
