/*
 * Draws snap guide lines on top of a parent control by hooking its Paint event and drawing each
 * stored line with a thin translucent pen. Show replaces the stored lines and Clear empties them.
 * Both invalidate only the small areas around the affected lines, so the parent repaints just
 * those strips. Dispose unhooks the parent's events and frees the pen, and it runs automatically
 * when the parent itself is disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.Snapping
{
    internal sealed class WidgetSnapGuideOverlay : IDisposable
    {
        private readonly Control parent;
        private readonly List<WidgetSnapGuideLine> guideLines = new List<WidgetSnapGuideLine>();
        private readonly Pen guidePen = new Pen(Color.FromArgb(160, 150, 154, 160), 1);
        private bool disposed;

        public WidgetSnapGuideOverlay(Control parent)
        {
            this.parent = parent ?? throw new ArgumentNullException(nameof(parent));
            this.parent.Paint += Parent_Paint;
            this.parent.Disposed += Parent_Disposed;
        }

        public void Show(IEnumerable<WidgetSnapGuideLine> lines)
        {
            if (disposed || parent.IsDisposed)
            {
                return;
            }

            // Invalidating both before and after the swap repaints the old guide areas, which
            // erases those lines, and the new areas where lines will be drawn.
            InvalidateGuideBounds();
            guideLines.Clear();
            // A null sequence simply leaves no guides.
            guideLines.AddRange(lines ?? Array.Empty<WidgetSnapGuideLine>());
            InvalidateGuideBounds();
        }

        public void Clear()
        {
            if (guideLines.Count == 0)
            {
                return;
            }

            // Invalidation has to come before clearing, because it walks the stored lines to find
            // which areas to repaint.
            InvalidateGuideBounds();
            guideLines.Clear();
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            // Invalidating a parent that is already disposed is skipped, so the list is left as it
            // is.
            if (!parent.IsDisposed)
            {
                InvalidateGuideBounds();
                guideLines.Clear();
            }

            parent.Paint -= Parent_Paint;
            parent.Disposed -= Parent_Disposed;
            guidePen.Dispose();
        }

        private void Parent_Disposed(object sender, EventArgs e)
        {
            Dispose();
        }

        private void Parent_Paint(object sender, PaintEventArgs e)
        {
            foreach (WidgetSnapGuideLine line in guideLines)
            {
                if (line.Orientation == WidgetSnapGuideOrientation.Vertical)
                {
                    // A vertical line runs down the left edge of its bounds, and a horizontal line
                    // runs along the top edge.
                    e.Graphics.DrawLine(guidePen, line.Bounds.Left, line.Bounds.Top, line.Bounds.Left, line.Bounds.Bottom);
                }
                else
                {
                    e.Graphics.DrawLine(guidePen, line.Bounds.Left, line.Bounds.Top, line.Bounds.Right, line.Bounds.Top);
                }
            }
        }

        private void InvalidateGuideBounds()
        {
            if (parent.IsDisposed)
            {
                return;
            }

            foreach (WidgetSnapGuideLine line in guideLines)
            {
                Rectangle bounds = line.Bounds;
                // DrawLine ends at Bottom or Right, which lie just outside the rectangle, so the
                // area grows by 2 pixels on each side to include the end pixel.
                bounds.Inflate(2, 2);
                parent.Invalidate(bounds);
            }
        }
    }
}
