using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Tools.CustomCan
{
    /// <summary>
    /// Places wizard page buttons regardless of where the designer put them: right-aligns a row of
    /// buttons at the bottom of the container, scaling the design-time margins and spacing by the
    /// ratio of the current to the design dimensions.
    /// </summary>
    internal static class WizardLayoutHelper
    {
        public static void PlaceRightRow(Control container, SizeF currentDims, SizeF designDims,
            int designRightMargin, int designBottomMargin, int designSpacing, params Control[] buttonsLeftToRight)
        {
            if (buttonsLeftToRight == null || buttonsLeftToRight.Length == 0)
                return;

            // designDims must be non-zero. At twice the design size, scale is 2 and a 12 px margin
            // becomes 24.
            float scaleX = currentDims.Width / designDims.Width;
            float scaleY = currentDims.Height / designDims.Height;
            int rightMargin = (int)Math.Round(designRightMargin * scaleX);
            int bottomMargin = (int)Math.Round(designBottomMargin * scaleY);
            int spacing = (int)Math.Round(designSpacing * scaleX);

            int tallest = 0;
            foreach (var button in buttonsLeftToRight)
                if (button.Height > tallest) tallest = button.Height;

            // All buttons share one top, aligned so the tallest sits bottomMargin above the edge.
            int top = container.ClientSize.Height - tallest - bottomMargin;
            int x = container.ClientSize.Width - rightMargin;
            // Walks right to left from the right margin. Spacing goes only between buttons, never
            // left of the first.
            for (int i = buttonsLeftToRight.Length - 1; i >= 0; i--)
            {
                var button = buttonsLeftToRight[i];
                x -= button.Width;
                button.Location = new Point(x, top);
                // Keeps designer-placed controls that now overlap from hiding the buttons.
                button.BringToFront();
                if (i > 0) x -= spacing;
            }
        }
    }
}
