using System.Drawing;
using System.Drawing.Drawing2D;

namespace FENLAVIK.UI.Component.ScrollBar
{
    /// <summary>
    /// Builds rectangle outlines with rounded corners.
    /// </summary>
    public static class RoundedRectangle
    {
        /// <summary>
        /// Closed path of the rectangle with a quarter arc of the given radius at each corner,
        /// clockwise from the top-left corner.
        /// </summary>
        public static GraphicsPath Create(Rectangle rectangle, int radius)
        {
            int diameter = radius * 2;
            GraphicsPath path = new GraphicsPath();
            path.AddArc(rectangle.Left, rectangle.Top, diameter, diameter, 180, 90);
            path.AddArc(rectangle.Right - diameter, rectangle.Top, diameter, diameter, 270, 90);
            path.AddArc(rectangle.Right - diameter, rectangle.Bottom - diameter, diameter, diameter, 0, 90);
            path.AddArc(rectangle.Left, rectangle.Bottom - diameter, diameter, diameter, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
