/*
 * Holds one snap guide: which way it runs and the rectangle it follows.
 */
using System.Drawing;


namespace FENLAVIK.UI.Component.Widgets.Snapping
{
    internal sealed class WidgetSnapGuideLine
    {
        public WidgetSnapGuideOrientation Orientation { get; set; }

        public Rectangle Bounds { get; set; }
    }
}
