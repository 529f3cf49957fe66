/*
 * Computes the maximal empty rectangles left inside a parent area once a list of occupied
 * rectangles is placed, and picks one that a target size fits in. The parent starts as the only
 * free rectangle. Each occupied rectangle in turn removes the free rectangles it covers, and it
 * replaces each free rectangle crossed by one of its four edges with the strip beyond that edge.
 * After each item, strips with no area and strips lying inside other strips are pruned.
 * FreeRectangle then sorts the result by area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace FENLAVIK.Util.Mathematics
{
    public class LargestFreeRectangles
    {
        #region private

        private class SurfaceComparer : IComparer<Rectangle>
        {
            /// <summary>
            /// Orders by area ascending; Array.Sort may leave rectangles of equal area in any
            /// order.
            /// </summary>
            public int Compare(Rectangle x, Rectangle y)
            {
                return (x.Size.Width * x.Size.Height) - (y.Size.Width * y.Size.Height);
            }
        }

       #endregion

        #region protected

        /// <summary>
        /// A vertical edge has X1 equal to X2 and a horizontal edge has Y1 equal to Y2, and callers
        /// always pass X1&lt;=X2 and Y1&lt;=Y2. The edge counts when its line lies within the
        /// rectangle's range, borders included, and the segment either spans the rectangle's other
        /// side or has an end strictly inside it. E.g. the edge x=4, y 0..4 counts against
        /// (0,0,10,10) because 4 lies strictly between 0 and 10.
        /// </summary>
        protected bool IsRectangleModifiedByEdge(Rectangle rectangle, int X1, int Y1, int X2, int Y2)
        {
            if (X1 == X2 && X1 >= rectangle.Left && X1 <= rectangle.Right && 
                ((Y1 <= rectangle.Top && Y2 >= rectangle.Bottom) || (Y1 > rectangle.Top && Y1 < rectangle.Bottom) || (Y2 > rectangle.Top && Y2 < rectangle.Bottom)))
            {
                return true;
            }
            if (Y1 == Y2 && Y1 >= rectangle.Top && Y1 <= rectangle.Bottom &&
                ((X1 <= rectangle.Left && X2 >= rectangle.Right) || (X1 > rectangle.Left && X1 < rectangle.Right) || (X2 > rectangle.Left && X2 < rectangle.Right)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the part right of a vertical edge, using only the edge's x. An edge on the
        /// rectangle's Right gives width 0, and an edge on its Left gives the rectangle unchanged;
        /// the pruning step removes zero or negative sizes.
        /// </summary>
        protected Rectangle LeftReducedRectangle(Rectangle rectangle, int X1, int Y1, int X2, int Y2)
        {
            int newLeft = Math.Max(X1, X2);
            int newRight = rectangle.Right;
            int newTop = rectangle.Top;
            int newBottom = rectangle.Bottom;
            return new Rectangle(
                new Point(newLeft, newTop),
                new Size(newRight - newLeft, newBottom - newTop)
            );
        }

        /// <summary>
        /// Keeps the part from the rectangle's Left up to the vertical edge's x.
        /// </summary>
        protected Rectangle RightReducedRectangle(Rectangle rectangle, int X1, int Y1, int X2, int Y2)
        {
            int newLeft = rectangle.Left;
            int newRight = Math.Max(X1, X2);
            int newTop = rectangle.Top;
            int newBottom = rectangle.Bottom;
            return new Rectangle(
                new Point(newLeft, newTop),
                new Size(newRight - newLeft, newBottom - newTop)
            );
        }

        /// <summary>
        /// Keeps the part from the horizontal edge's y down to the rectangle's Bottom.
        /// </summary>
        protected Rectangle TopReducedRectangle(Rectangle rectangle, int X1, int Y1, int X2, int Y2)
        {
            int newLeft = rectangle.Left;
            int newRight = rectangle.Right;
            int newTop = Math.Max(Y1, Y2);
            int newBottom = rectangle.Bottom;
            return new Rectangle(
                new Point(newLeft, newTop),
                new Size(newRight - newLeft, newBottom - newTop)
            );
        }

        /// <summary>
        /// Keeps the part from the rectangle's Top down to the horizontal edge's y.
        /// </summary>
        protected Rectangle BottomReducedRectangle(Rectangle rectangle, int X1, int Y1, int X2, int Y2)
        {
            int newLeft = rectangle.Left;
            int newRight = rectangle.Right;
            int newTop = rectangle.Top;
            int newBottom = Math.Max(Y1, Y2);
            return new Rectangle(
                new Point(newLeft, newTop),
                new Size(newRight - newLeft, newBottom - newTop)
            );
        }

        #endregion

        #region public

        /// <summary>
        /// Example, with rectangles written as X,Y,Width,Height: parent (0,0,10,10) and item
        /// (0,0,4,4). The item's right edge yields (4,0,6,10) and its bottom edge yields
        /// (0,4,10,6). Its left and top edges yield a zero-width and a zero-height strip. The
        /// parent is replaced, and pruning leaves the two real strips. An empty item list returns
        /// just the parent.
        /// </summary>
        public ISet<Rectangle> LargestFreeRectanglesSet(Rectangle parent, List<Rectangle> rectangles)
        {
            ISet<Rectangle> set = new HashSet<Rectangle>();
            set.Add(parent);

            // Scratch sets reused for each item: currentOld collects rectangles to remove,
            // currentNew the strips to add, and currentModified the rectangles crossed by the edge
            // being handled.
            ISet<Rectangle> currentOld = new HashSet<Rectangle>();
            ISet<Rectangle> currentNew = new HashSet<Rectangle>();
            ISet<Rectangle> currentModified = new HashSet<Rectangle>();
            foreach (Rectangle currentRectangle in rectangles)
            {
                currentOld.Clear();
                currentNew.Clear();
                currentModified.Clear();
                foreach (Rectangle setRectangle in set)
                {
                    // The comparisons are inclusive, so a free rectangle exactly equal to the item
                    // also counts as covered and is removed.
                    if (currentRectangle.Left <= setRectangle.Left && currentRectangle.Top <= setRectangle.Top && currentRectangle.Right >= setRectangle.Right && currentRectangle.Bottom >= setRectangle.Bottom)
                    {
                        currentOld.Add(setRectangle);
                    }
                    // The right-edge test shares this pass; any covered rectangles it catches are
                    // dropped from it below.
                    if (IsRectangleModifiedByEdge(setRectangle, currentRectangle.Right, currentRectangle.Top, currentRectangle.Right, currentRectangle.Bottom))
                    {
                        currentModified.Add(setRectangle);
                    }
                        
                        
                }
                if (currentOld.Count > 0)
                {
                    set.ExceptWith(currentOld);
                    // Covered rectangles must not produce strips. The later edge passes iterate
                    // the set after this removal, so only the right-edge list needs cleaning.
                    currentModified.ExceptWith(currentOld);
                }
                {
                    // This block runs for every item, whether or not anything was covered. Here
                    // each crossed rectangle gives the strip right of the item.
                    foreach (Rectangle setRectangle in currentModified)
                    {
                        Rectangle newRectangle = LeftReducedRectangle(setRectangle, currentRectangle.Right, currentRectangle.Top, currentRectangle.Right, currentRectangle.Bottom);
                        currentNew.Add(newRectangle);
                    }
                    // Crossed rectangles go into currentOld but stay in set until all four edges
                    // are done, so a rectangle crossed by several edges yields one strip per edge.
                    currentOld.UnionWith(currentModified);
                    currentModified.Clear();
                    foreach(Rectangle setRectangle in set)
                    {
                        if (IsRectangleModifiedByEdge(setRectangle, currentRectangle.Left, currentRectangle.Bottom, currentRectangle.Right, currentRectangle.Bottom))
                        {
                            currentModified.Add(setRectangle);
                        }
                    }
                    // The bottom edge gives the strip below the item; the next two passes give the
                    // strips left of and above it.
                    foreach (Rectangle setRectangle in currentModified)
                    {
                        Rectangle newRectangle = TopReducedRectangle(setRectangle, currentRectangle.Left, currentRectangle.Bottom, currentRectangle.Right, currentRectangle.Bottom);
                        currentNew.Add(newRectangle);
                    }
                    currentOld.UnionWith(currentModified);
                    currentModified.Clear();
                    foreach (Rectangle setRectangle in set)
                    {
                        if (IsRectangleModifiedByEdge(setRectangle, currentRectangle.Left, currentRectangle.Top, currentRectangle.Left, currentRectangle.Bottom))
                        {
                            currentModified.Add(setRectangle);
                        }
                    }
                    foreach (Rectangle setRectangle in currentModified)
                    {
                        Rectangle newRectangle = RightReducedRectangle(setRectangle, currentRectangle.Left, currentRectangle.Top, currentRectangle.Left, currentRectangle.Bottom);
                        currentNew.Add(newRectangle);
                    }
                    currentOld.UnionWith(currentModified);
                    currentModified.Clear();
                    foreach (Rectangle setRectangle in set)
                    {
                        if (IsRectangleModifiedByEdge(setRectangle, currentRectangle.Left, currentRectangle.Top, currentRectangle.Right, currentRectangle.Top))
                        {
                            currentModified.Add(setRectangle);
                        }
                    }
                    foreach (Rectangle setRectangle in currentModified)
                    {
                        Rectangle newRectangle = BottomReducedRectangle(setRectangle, currentRectangle.Left, currentRectangle.Top, currentRectangle.Right, currentRectangle.Top);
                        currentNew.Add(newRectangle);
                    }
                    currentOld.UnionWith(currentModified);

                    // Removal comes before the union, so a strip equal to a replaced rectangle,
                    // such as one from an edge lying on its border, is put back.
                    set.ExceptWith(currentOld);
                    set.UnionWith(currentNew);
                    ISet<Rectangle> forRemove = new HashSet<Rectangle>();
                    // Keeps only maximal rectangles by dropping strips with no area and any
                    // rectangle inside another. The set is not changed until the loop ends, so
                    // ElementAt indexes stay stable.
                    for (int i = 0; i < set.Count; i++ )
                    {
                        Rectangle baseRectangle = set.ElementAt(i);
                        if (baseRectangle.Width <= 0 || baseRectangle.Height <= 0)
                        {
                            forRemove.Add(baseRectangle);
                            continue;
                        }
                        for (int j = i + 1; j < set.Count; j++)
                        {
                            Rectangle comparedRectangle = set.ElementAt(j);
                            if (
                                    baseRectangle.Left <= comparedRectangle.Left &&
                                    baseRectangle.Top <= comparedRectangle.Top &&
                                    baseRectangle.Right >= comparedRectangle.Right &&
                                    baseRectangle.Bottom >= comparedRectangle.Bottom
                                ) {
                                    forRemove.Add(comparedRectangle);
                            }
                            else if (
                                        comparedRectangle.Left <= baseRectangle.Left &&
                                        comparedRectangle.Top <= baseRectangle.Top &&
                                        comparedRectangle.Right >= baseRectangle.Right &&
                                        comparedRectangle.Bottom >= baseRectangle.Bottom
                                    )
                            {
                                    forRemove.Add(baseRectangle);
                            }
                        }
                    }
                    set.ExceptWith(forRemove);
                }
            }
            return set;
        }

        /// <summary>
        /// Finds largest free rectangles abstracting from the rectangle list as items owning free space.
        /// </summary>
        /// <param name="parent">The parent space (all free space that must be checked is in it)</param>
        /// <param name="rectangles">Rectangles in space (items in user terms)</param>
        /// <param name="target">First (searched) rectangle that fits in the free space</param>
        public Rectangle? FreeRectangle(Rectangle parent, List<Rectangle> rectangles, Rectangle target)
        {
            // Returns a whole free rectangle, not a target-sized piece of it, or null when no free
            // rectangle is large enough.
            Rectangle? result = null;
            ISet<Rectangle> set = LargestFreeRectanglesSet(parent, rectangles);
            Rectangle[] array = set.ToArray<Rectangle>();
            // Sorting by area makes the first fit the smallest one. In the example above, an 8x3
            // target cannot use (4,0,6,10) because its width is 6, so it gets (0,4,10,6).
            Array.Sort<Rectangle>(array, new SurfaceComparer());
            foreach (var item in array)
            {
                if (target.Width <= item.Width && target.Height <= item.Height)
                {
                    result = item;
                    break;
                }
            }
            return result;
        }

        #endregion
    }
}
