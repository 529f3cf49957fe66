/*
 * Computes where a widget being moved or resized should land so that its edges line up with those
 * of its visible siblings, and which guide lines to show. Snap first clamps the proposed bounds to
 * the widget's minimum size. It then finds the closest sibling edge on the x axis and applies it
 * if the size stays valid. It repeats the search on the y axis, starting from the x-snapped
 * bounds. Each axis adds at most one guide line, long enough to span both widgets. The operation
 * decides which edges may snap: a move shifts the whole rectangle, and a resize changes one side.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.Snapping
{
    internal static class WidgetSnapHelper
    {
        /// <summary>
        /// Largest gap in pixels that still snaps; a gap of exactly this size is accepted.
        /// </summary>
        public const int DefaultTolerance = 8;

        /// <summary>
        /// Extra length added past both widgets at each end of a guide line.
        /// </summary>
        private const int GuidePadding = 8;

        public static WidgetSnapResult Snap(Control parent, BasicControl activeWidget, Rectangle proposedBounds,
            WidgetSnapOperation operation, bool smartSnapEnabled, int tolerance = DefaultTolerance)
        {
            // The minimum size is enforced even when no snapping happens, so every return path
            // gives bounds at least that large.
            var result = new WidgetSnapResult
            {
                Bounds = EnforceMinimumSize(proposedBounds, operation, activeWidget.MinimumSize)
            };

            if (!smartSnapEnabled || parent == null || activeWidget == null)
            {
                return result;
            }

            // Only visible BasicControl children other than the moving widget can be snap targets.
            var siblings = parent.Controls.OfType<BasicControl>()
                .Where(control => control != activeWidget && control.Visible)
                .ToList();

            if (siblings.Count == 0)
            {
                return result;
            }

            var snappedBounds = result.Bounds;
            // The x axis is handled first, and the y search below starts from these x-snapped
            // bounds.
            SnapCandidate verticalCandidate = FindVerticalCandidate(snappedBounds, operation, siblings, tolerance);
            if (verticalCandidate != null)
            {
                Rectangle candidateBounds = ApplyVerticalSnap(snappedBounds, operation, verticalCandidate);
                // A snap that would make a resized widget narrower than its minimum is dropped,
                // and x stays unsnapped.
                if (IsVerticalCandidateValid(snappedBounds, candidateBounds, operation, activeWidget.MinimumSize))
                {
                    // Applies the minimum again, so the snapped rectangle keeps it whichever
                    // operation ran.
                    candidateBounds = EnforceMinimumSize(candidateBounds, operation, activeWidget.MinimumSize);
                    snappedBounds = candidateBounds;
                    result.HasSnap = true;
                    result.GuideLines.Add(CreateVerticalGuide(parent.ClientRectangle, snappedBounds,
                        verticalCandidate.TargetBounds, verticalCandidate.TargetEdge));
                }
            }

            SnapCandidate horizontalCandidate = FindHorizontalCandidate(snappedBounds, operation, siblings, tolerance);
            if (horizontalCandidate != null)
            {
                Rectangle candidateBounds = ApplyHorizontalSnap(snappedBounds, operation, horizontalCandidate);
                if (IsHorizontalCandidateValid(snappedBounds, candidateBounds, operation, activeWidget.MinimumSize))
                {
                    candidateBounds = EnforceMinimumSize(candidateBounds, operation, activeWidget.MinimumSize);
                    snappedBounds = candidateBounds;
                    result.HasSnap = true;
                    result.GuideLines.Add(CreateHorizontalGuide(parent.ClientRectangle, snappedBounds,
                        horizontalCandidate.TargetBounds, horizontalCandidate.TargetEdge));
                }
            }

            result.Bounds = snappedBounds;
            return result;
        }

        /// <summary>
        /// Left and right edges both snap during a move, only the dragged one during a left or
        /// right resize, and none during a bottom resize.
        /// </summary>
        private static SnapCandidate FindVerticalCandidate(Rectangle bounds, WidgetSnapOperation operation,
            IEnumerable<BasicControl> siblings, int tolerance)
        {
            if (operation == WidgetSnapOperation.ResizeBottom)
            {
                return null;
            }

            var activeEdges = new List<int>();
            if (operation == WidgetSnapOperation.Move || operation == WidgetSnapOperation.ResizeLeft)
            {
                activeEdges.Add(bounds.Left);
            }
            if (operation == WidgetSnapOperation.Move || operation == WidgetSnapOperation.ResizeRight)
            {
                activeEdges.Add(bounds.Right);
            }

            return FindBestCandidate(activeEdges, siblings, tolerance, true);
        }

        /// <summary>
        /// The top edge snaps only during a move, and the bottom edge during a move or a bottom
        /// resize; left and right resizes never snap vertically.
        /// </summary>
        private static SnapCandidate FindHorizontalCandidate(Rectangle bounds, WidgetSnapOperation operation,
            IEnumerable<BasicControl> siblings, int tolerance)
        {
            if (operation == WidgetSnapOperation.ResizeLeft || operation == WidgetSnapOperation.ResizeRight)
            {
                return null;
            }

            var activeEdges = new List<int>();
            if (operation == WidgetSnapOperation.Move)
            {
                activeEdges.Add(bounds.Top);
            }
            if (operation == WidgetSnapOperation.Move || operation == WidgetSnapOperation.ResizeBottom)
            {
                activeEdges.Add(bounds.Bottom);
            }

            return FindBestCandidate(activeEdges, siblings, tolerance, false);
        }

        /// <summary>
        /// Compares each active edge with both matching edges of each sibling and keeps the closest
        /// pair within tolerance. Example with tolerance 8: a widget at X 103 and width 90 (right
        /// edge 193) beside a sibling spanning 100 to 200 gives gaps of 3 and 7, so the
        /// left-to-left pair wins. On a tie, the first pair found is kept.
        /// </summary>
        private static SnapCandidate FindBestCandidate(IEnumerable<int> activeEdges, IEnumerable<BasicControl> siblings,
            int tolerance, bool vertical)
        {
            SnapCandidate best = null;

            foreach (int activeEdge in activeEdges)
            {
                foreach (BasicControl sibling in siblings)
                {
                    Rectangle target = sibling.Bounds;
                    int primaryEdge = vertical ? target.Left : target.Top;
                    int oppositeEdge = vertical ? target.Right : target.Bottom;

                    best = ChooseBetterCandidate(best, activeEdge, primaryEdge, target, tolerance);
                    best = ChooseBetterCandidate(best, activeEdge, oppositeEdge, target, tolerance);
                }
            }

            return best;
        }

        private static SnapCandidate ChooseBetterCandidate(SnapCandidate current, int activeEdge, int targetEdge,
            Rectangle targetBounds, int tolerance)
        {
            // Edges farther apart than the tolerance are ignored, and only a strictly smaller
            // distance replaces the current best.
            int distance = Math.Abs(activeEdge - targetEdge);
            if (distance > tolerance)
            {
                return current;
            }

            if (current == null || distance < current.Distance)
            {
                return new SnapCandidate(activeEdge, targetEdge, targetBounds, distance);
            }

            return current;
        }

        /// <summary>
        /// Moves the snapping edge by the gap to the target. For a left resize the width changes
        /// opposite to X, so the right edge stays put: X 50, width 100 and target 45 give delta -5,
        /// X 45 and width 105, with the right edge still at 150. A right resize changes only the
        /// width, and a move shifts X.
        /// </summary>
        private static Rectangle ApplyVerticalSnap(Rectangle bounds, WidgetSnapOperation operation, SnapCandidate candidate)
        {
            int delta = candidate.TargetEdge - candidate.ActiveEdge;
            if (operation == WidgetSnapOperation.ResizeLeft)
            {
                return new Rectangle(bounds.X + delta, bounds.Y, bounds.Width - delta, bounds.Height);
            }
            if (operation == WidgetSnapOperation.ResizeRight)
            {
                return new Rectangle(bounds.X, bounds.Y, bounds.Width + delta, bounds.Height);
            }

            return new Rectangle(bounds.X + delta, bounds.Y, bounds.Width, bounds.Height);
        }

        private static Rectangle ApplyHorizontalSnap(Rectangle bounds, WidgetSnapOperation operation, SnapCandidate candidate)
        {
            int delta = candidate.TargetEdge - candidate.ActiveEdge;
            // A bottom resize changes the height while the top stays fixed; otherwise the whole
            // rectangle shifts by the gap.
            if (operation == WidgetSnapOperation.ResizeBottom)
            {
                return new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height + delta);
            }

            return new Rectangle(bounds.X, bounds.Y + delta, bounds.Width, bounds.Height);
        }

        private static bool IsVerticalCandidateValid(Rectangle original, Rectangle snapped, WidgetSnapOperation operation,
            Size minimumSize)
        {
            // A minimum of zero or less counts as 1, as in EnforceMinimumSize; a move keeps its
            // size and always passes.
            int minWidth = Math.Max(1, minimumSize.Width);
            if (operation == WidgetSnapOperation.ResizeLeft && snapped.Width < minWidth)
            {
                return false;
            }
            if (operation == WidgetSnapOperation.ResizeRight && snapped.Width < minWidth)
            {
                return false;
            }

            return true;
        }

        private static bool IsHorizontalCandidateValid(Rectangle original, Rectangle snapped, WidgetSnapOperation operation,
            Size minimumSize)
        {
            // Only a bottom resize can shrink the height on this axis.
            int minHeight = Math.Max(1, minimumSize.Height);
            if (operation == WidgetSnapOperation.ResizeBottom && snapped.Height < minHeight)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Grows bounds that are too small up to the minimum, at least 1 by 1. For a left resize
        /// the right edge is held and the rectangle grows leftward: X 80, width 10 and minimum 20
        /// give X 70 and width 20, with the right edge still at 90. In every other case the width
        /// grows rightward, and the height always grows downward with Y fixed.
        /// </summary>
        private static Rectangle EnforceMinimumSize(Rectangle bounds, WidgetSnapOperation operation, Size minimumSize)
        {
            int minWidth = Math.Max(1, minimumSize.Width);
            int minHeight = Math.Max(1, minimumSize.Height);

            if (bounds.Width >= minWidth && bounds.Height >= minHeight)
            {
                return bounds;
            }

            if (operation == WidgetSnapOperation.ResizeLeft)
            {
                int right = bounds.Right;
                int width = Math.Max(minWidth, bounds.Width);
                bounds.X = right - width;
                bounds.Width = width;
            }
            else
            {
                bounds.Width = Math.Max(minWidth, bounds.Width);
            }

            bounds.Height = Math.Max(minHeight, bounds.Height);
            return bounds;
        }

        /// <summary>
        /// Builds a vertical guide 1 pixel wide at x, running from the higher of the two tops to
        /// the lower of the two bottoms, padded and clamped to the client area. Example: active 40
        /// to 90, target 100 to 160 and client 0 to 300 give 32 to 168, a height of 136.
        /// </summary>
        private static WidgetSnapGuideLine CreateVerticalGuide(Rectangle clientBounds, Rectangle activeBounds,
            Rectangle targetBounds, int x)
        {
            int top = Math.Max(clientBounds.Top, Math.Min(activeBounds.Top, targetBounds.Top) - GuidePadding);
            int bottom = Math.Min(clientBounds.Bottom, Math.Max(activeBounds.Bottom, targetBounds.Bottom) + GuidePadding);

            return new WidgetSnapGuideLine
            {
                Orientation = WidgetSnapGuideOrientation.Vertical,
                Bounds = new Rectangle(x, top, 1, Math.Max(1, bottom - top))
            };
        }

        private static WidgetSnapGuideLine CreateHorizontalGuide(Rectangle clientBounds, Rectangle activeBounds,
            Rectangle targetBounds, int y)
        {
            int left = Math.Max(clientBounds.Left, Math.Min(activeBounds.Left, targetBounds.Left) - GuidePadding);
            int right = Math.Min(clientBounds.Right, Math.Max(activeBounds.Right, targetBounds.Right) + GuidePadding);

            return new WidgetSnapGuideLine
            {
                Orientation = WidgetSnapGuideOrientation.Horizontal,
                Bounds = new Rectangle(left, y, Math.Max(1, right - left), 1)
            };
        }

        /// <summary>
        /// One possible alignment, holding the widget's edge coordinate, the sibling's edge and
        /// bounds, and the absolute gap between the two edges that is used for ranking.
        /// </summary>
        private sealed class SnapCandidate
        {
            public SnapCandidate(int activeEdge, int targetEdge, Rectangle targetBounds, int distance)
            {
                ActiveEdge = activeEdge;
                TargetEdge = targetEdge;
                TargetBounds = targetBounds;
                Distance = distance;
            }

            public int ActiveEdge { get; }

            public int TargetEdge { get; }

            public Rectangle TargetBounds { get; }

            public int Distance { get; }
        }
    }
}
