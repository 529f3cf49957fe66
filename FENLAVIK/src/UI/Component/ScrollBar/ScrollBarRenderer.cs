/*
 * Paints the parts of a horizontal scroll bar with GDI+ fills, using five brushes held as
 * properties. Each Draw method receives a Graphics, the bounds of one part and a state, and fills
 * that area directly. Only the track, the thumb grip and the arrow buttons actually paint
 * anything. The grip and arrow methods switch on anti-aliasing for their fills and set
 * SmoothingMode to None before returning, whatever mode the caller had.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms.VisualStyles;

namespace FENLAVIK.UI.Component.ScrollBar
{
    public class ScrollBarRenderer : IScrollBarRenderer
    {
        /// <summary>
        /// Subclasses can replace any of these brushes, because each draw method reads the current
        /// property at paint time. The renderer creates them once per instance.
        /// </summary>
        protected Brush HorizontalTrackBrush { get; set; } = new SolidBrush(Color.FromArgb(120, 150, 155, 155));
        protected Brush HorizontalButtonsBrush { get; set; } = new SolidBrush(Color.FromArgb(255, 37, 40, 40));
        protected Brush HorizontalButtonsTriangleBrush { get; set; } = new SolidBrush(Color.FromArgb(120, 150, 155, 155));
        protected Brush HorizontalThumbGripBrush { get; set; } = new SolidBrush(Color.FromArgb(255, 37, 40, 40));
        protected Brush HorizontalThumbBrush { get; set; } = new SolidBrush(Color.FromArgb(255, 90, 114, 114));

        /// <summary>
        /// Fills the whole rectangle with one brush. The state argument has no effect on the
        /// result.
        /// </summary>
        public void DrawHorizontalTrack(Graphics graphics, Rectangle rectangle, ScrollBarState thumbState)
        {
            graphics.FillRectangle(HorizontalTrackBrush, rectangle);
        }

        public void DrawHorizontalThumb(Graphics graphics, Rectangle rectangle, ScrollBarState thumbState)
        {

        }

        public void DrawHorizontalThumbGrip(Graphics graphics, Rectangle rectangle, ScrollBarState thumbState)
        {
            // The path is disposed when the using block ends. Anti-aliasing is on only while the
            // rounded shape is filled.
            using(GraphicsPath path = RoundedRectangle.Create(rectangle, 5))
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.FillPath(HorizontalThumbGripBrush, path);
                graphics.SmoothingMode = SmoothingMode.None;
            }
        }

        public void DrawLeftHorizontalTrack(Graphics graphics, Rectangle rectangle, ScrollBarState state)
        {
            // Nothing
        }

        public void DrawRightHorizontalTrack(Graphics graphics, Rectangle rectangle, ScrollBarState state)
        {
            // Nothing
        }

        /// <summary>
        /// Fills the full button, then draws a triangle inside a centered box half the button's
        /// size. Of the state, only the direction (up, down, left or right) matters; Normal, Hot,
        /// Pressed and Disabled look the same.
        /// </summary>
        public void DrawArrowButton(Graphics graphics, Rectangle rectangle, ScrollBarArrowButtonState buttonState)
        {
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.FillRectangle(HorizontalButtonsBrush, rectangle);
            // Shrinks the box by a quarter on each side. For example, a 16x16 button at (0,0)
            // gives an inner box of (4,4,8,8).
            rectangle = new Rectangle(rectangle.X + rectangle.Width / 4 , rectangle.Y + rectangle.Height / 4 , rectangle.Width / 2, rectangle.Height / 2);
            // Integer halves locate the apex: halfWidth for up and down arrows, halfHeight for
            // left and right. In the 8x8 example, an up arrow has its apex at (8,4) and its base
            // from (4,12) to (12,12).
            int halfWidth = rectangle.Width / 2;
            int halfHeight = rectangle.Height / 2;
            Point point1 = Point.Empty;
            Point point2 = Point.Empty;
            Point point3 = Point.Empty;
            switch(buttonState)
            {
                case ScrollBarArrowButtonState.UpNormal:
                case ScrollBarArrowButtonState.UpHot:
                case ScrollBarArrowButtonState.UpPressed:
                case ScrollBarArrowButtonState.UpDisabled:
                    point1 = new Point(rectangle.Left + halfWidth, rectangle.Top);
                    point2 = new Point(rectangle.Left, rectangle.Bottom);
                    point3 = new Point(rectangle.Right, rectangle.Bottom);
                    break;
                case ScrollBarArrowButtonState.DownNormal:
                case ScrollBarArrowButtonState.DownHot:
                case ScrollBarArrowButtonState.DownPressed:
                case ScrollBarArrowButtonState.DownDisabled:
                    point1 = new Point(rectangle.Left + halfWidth, rectangle.Bottom);
                    point2 = new Point(rectangle.Left, rectangle.Top);
                    point3 = new Point(rectangle.Right, rectangle.Top);
                    break;
                case ScrollBarArrowButtonState.LeftNormal:
                case ScrollBarArrowButtonState.LeftHot:
                case ScrollBarArrowButtonState.LeftPressed:
                case ScrollBarArrowButtonState.LeftDisabled:
                    point1 = new Point(rectangle.Left, rectangle.Top + halfHeight);
                    point2 = new Point(rectangle.Right, rectangle.Top);
                    point3 = new Point(rectangle.Right, rectangle.Bottom);
                    break;
                case ScrollBarArrowButtonState.RightNormal:
                case ScrollBarArrowButtonState.RightHot:
                case ScrollBarArrowButtonState.RightPressed:
                case ScrollBarArrowButtonState.RightDisabled:
                    point1 = new Point(rectangle.Right, rectangle.Top + halfHeight);
                    point2 = new Point(rectangle.Left, rectangle.Bottom);
                    point3 = new Point(rectangle.Left, rectangle.Top);
                    break;
                default:
                    break;
            }
            // The triangle uses the same brush for every state.
            graphics.FillPolygon(HorizontalButtonsTriangleBrush, new Point[] { point1, point2, point3 });
            graphics.SmoothingMode = SmoothingMode.None;
        }
    }
}
