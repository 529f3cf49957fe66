/*
 * Carries a snap outcome: the final bounds, whether any edge snapped, and the guide lines to draw.
 */
using System.Collections.Generic;
using System.Drawing;


namespace FENLAVIK.UI.Component.Widgets.Snapping
{
    internal sealed class WidgetSnapResult
    {
        public Rectangle Bounds { get; set; }

        public bool HasSnap { get; set; }

        public List<WidgetSnapGuideLine> GuideLines { get; } = new List<WidgetSnapGuideLine>();
    }
}
