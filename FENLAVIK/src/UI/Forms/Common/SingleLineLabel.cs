/*
 * Replaces Label painting with one TextRenderer call that draws the text on a single line in the
 * client rectangle, with horizontal placement taken from TextAlign.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Common
{
	public class SingleLineLabel : Label
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			// VerticalCenter is always set, so TextAlign's Top and Bottom rows draw the same as
			// Middle.
			TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;

			if (AutoEllipsis)
			{
				// WordEllipsis trims at a word boundary and appends an ellipsis when the text
				// overflows.
				flags |= TextFormatFlags.WordEllipsis;
			}

			// Set horizontal alignment based on TextAlign
			if ((TextAlign & ContentAlignment.MiddleRight) == ContentAlignment.MiddleRight || (TextAlign & ContentAlignment.TopRight) == ContentAlignment.TopRight || (TextAlign & ContentAlignment.BottomRight) == ContentAlignment.BottomRight)
			{
				// Each ContentAlignment value is one bit (TopRight 4, MiddleRight 64, BottomRight
				// 1024), so each test matches only that exact alignment.
				flags |= TextFormatFlags.Right;
			}

			if ((TextAlign & ContentAlignment.MiddleLeft) == ContentAlignment.MiddleLeft || (TextAlign & ContentAlignment.TopLeft) == ContentAlignment.TopLeft || (TextAlign & ContentAlignment.BottomLeft) == ContentAlignment.BottomLeft)
			{
				// Default is zero, so this adds no flag and left text stays at the renderer's
				// default placement.
				flags |= TextFormatFlags.Default;
			}

			if ((TextAlign & ContentAlignment.MiddleCenter) == ContentAlignment.MiddleCenter || (TextAlign & ContentAlignment.TopCenter) == ContentAlignment.TopCenter || (TextAlign & ContentAlignment.BottomCenter) == ContentAlignment.BottomCenter)
			{
				flags |= TextFormatFlags.HorizontalCenter;
			}

			TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, flags);
		}
	}
}
