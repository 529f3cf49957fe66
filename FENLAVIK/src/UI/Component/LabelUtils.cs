using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component {
    /// <summary>
    /// Measures label text and picks a font size that fits the label, with one code path per text
    /// rendering mode.
    /// </summary>
    internal class LabelUtils {
        private const int MaxFontSize = 100;
        private const int MinFontSize = 5;

        /// <summary>
        /// Measures with Graphics.MeasureString under compatible text rendering and with
        /// TextRenderer otherwise, matching how the label draws its text; the two can give
        /// different sizes.
        /// </summary>
        public static Size TextSize(Label labelRef) {
            if (labelRef.UseCompatibleTextRendering) {
                // The Graphics from CreateGraphics is disposed as soon as the measurement is done.
                Graphics g = labelRef.CreateGraphics();
                SizeF extent = g.MeasureString(labelRef.Text, labelRef.Font);
                g.Dispose();
                return extent.ToSize();
            } else {
                return TextRenderer.MeasureText(labelRef.Text, labelRef.Font);
            }
        }

        /// <summary>
        ///  Check if the current label text can fit inside their respective label area using the current font.
        ///  The label will check also if the label is using compatible text rendering since
        ///  the SizeF measurement can be different using TextRenderer vs Graphics class..
        /// </summary>
        /// <param name="LabelRef">the label reference to check</param>
        /// <returns>true if label text fits the label area</returns>
        public static Boolean LabelTextFitsLabelSize(Label LabelRef) {
            SizeF extent;
            if (LabelRef.UseCompatibleTextRendering) {
                Graphics g = LabelRef.CreateGraphics();
                extent = g.MeasureString(LabelRef.Text, LabelRef.Font);
                g.Dispose();
                // Both comparisons are strict, so text exactly as wide or tall as the label counts
                // as not fitting.
                return ((extent.Height < LabelRef.Height) && (extent.Width < LabelRef.Width));
            } else {
                extent = TextRenderer.MeasureText(LabelRef.Text, LabelRef.Font);
                return ((extent.Height < LabelRef.Height) && (extent.Width < LabelRef.Width));
            }
        }

        /// <summary>
        ///  Get a font that will fit a provided label size. This method will also check if the label is using the
        ///  compatible text rendering setting since the SizeF measurement can be different using TextRenderer vs
        ///  Graphics class.  Minimum font size is 5 and maximum font size is 100.
        /// </summary>
        /// <param name="LabelRef">the label reference to check</param>
        /// <param name="SmallestOnFail">if true the smallest possible font will be returned on failure</param>
        /// <returns>the appropriate font to use, null if the label is sized too small to use any font
        /// or the smallest font on fail in SmallestOnFail is true</returns>
        public static Font GetAdjustedFontForLabel(Label LabelRef, Boolean SmallestOnFail) {
            return GetAdjustedFontForLabel(LabelRef, MaxFontSize, MinFontSize, SmallestOnFail);
        }
        /// <summary>
        /// Steps the size down from the current font when the text overflows, or up when it fits,
        /// in whole points within MinFontSize and MaxFontSize. Each loop starts at the label's own
        /// size, so a fractional size such as 8.25 gives 7.25, 6.25 and so on.
        /// </summary>
        public static Font GetAdjustedFontForLabel(Label LabelRef, Int32 MaxFontSize,
            Int32 MinFontSize, Boolean SmallestOnFail) {
            Font adjustedFont = null;
            Int32 widthOfLabel = LabelRef.Width,
                heightOfLabel = LabelRef.Height;
            if (LabelRef.UseCompatibleTextRendering) {
                Graphics g = LabelRef.CreateGraphics();
                SizeF extent = g.MeasureString(LabelRef.Text, LabelRef.Font);
                // The text counts as overflowing only when it is strictly larger than the label;
                // an exact fit takes the enlarge path.
                if ((extent.Width > LabelRef.Width) || (extent.Height > LabelRef.Height)) {
                    // reduce font size
                    for (Single adjSize = LabelRef.Font.Size; adjSize >= MinFontSize; adjSize--) {
                        Font f = new Font(LabelRef.Font.Name, adjSize, LabelRef.Font.Style);
                        SizeF adjExtent = g.MeasureString(LabelRef.Text, f);
                        // Rounding with Convert.ToInt32 lets a size that is up to about half a
                        // pixel over still count as fitting.
                        if ((widthOfLabel >= Convert.ToInt32(adjExtent.Width)) &&
                            (heightOfLabel >= Convert.ToInt32(adjExtent.Height))) {
                            adjustedFont = f;
                            break;
                        }
                    }
                } else {
                    // enlarge font size
                    for (Single adjSize = LabelRef.Font.Size; adjSize <= MaxFontSize; adjSize++) {
                        Font f = new Font(LabelRef.Font.Name, adjSize, LabelRef.Font.Style);
                        SizeF adjExtent = g.MeasureString(LabelRef.Text, f);
                        // The first size that overflows ends the search, and the last size that
                        // fitted is kept. If the current size already overflows after rounding,
                        // adjustedFont stays null.
                        if ((widthOfLabel < Convert.ToInt32(adjExtent.Width)) ||
                            (heightOfLabel < Convert.ToInt32(adjExtent.Height))) {
                            break; // the first oversized font, we want the last one
                        }
                        adjustedFont = f;
                    }
                }
                // If no size fitted, SmallestOnFail chooses between a new font at MinFontSize and
                // the label's current Font object; the method never returns null.
                if (adjustedFont == null) {
                    if (SmallestOnFail) {
                        adjustedFont = new Font(LabelRef.Font.Name, MinFontSize, LabelRef.Font.Style);
                    } else {
                        adjustedFont = LabelRef.Font;
                    }
                }
                g.Dispose();
            } else {
                // Same search as above, but measured with TextRenderer and without a Graphics
                // object.
                SizeF extent = TextRenderer.MeasureText(LabelRef.Text, LabelRef.Font);
                if ((extent.Width > LabelRef.Width) || (extent.Height > LabelRef.Height)) {
                    // reduce font size
                    for (Single adjSize = LabelRef.Font.Size; adjSize >= MinFontSize; adjSize--) {
                        Font f = new Font(LabelRef.Font.Name, adjSize, LabelRef.Font.Style);
                        SizeF adjExtent = TextRenderer.MeasureText(LabelRef.Text, f);
                        if ((widthOfLabel >= Convert.ToInt32(adjExtent.Width)) &&
                            (heightOfLabel >= Convert.ToInt32(adjExtent.Height))) {
                            adjustedFont = f;
                            break;
                        }
                    }
                } else {
                    // enlarge font size
                    for (Single adjSize = LabelRef.Font.Size; adjSize <= MaxFontSize; adjSize++) {
                        Font f = new Font(LabelRef.Font.Name, adjSize, LabelRef.Font.Style);
                        SizeF adjExtent = TextRenderer.MeasureText(LabelRef.Text, f);
                        // If the starting size is above MaxFontSize the loop never runs, and the
                        // fallback below applies.
                        if ((widthOfLabel < Convert.ToInt32(adjExtent.Width)) ||
                            (heightOfLabel < Convert.ToInt32(adjExtent.Height))) {
                            break; // the first oversized font, we want the last one
                        }
                        adjustedFont = f;
                    }
                }
                // The fallback for the TextRenderer path works the same way as for the Graphics
                // path.
                if (adjustedFont == null) {
                    if (SmallestOnFail) {
                        adjustedFont = new Font(LabelRef.Font.Name, MinFontSize, LabelRef.Font.Style);
                    } else {
                        adjustedFont = LabelRef.Font;
                    }
                }
            }
            return adjustedFont;
        }
    }
}
