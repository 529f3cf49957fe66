using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FENLAVIK.Mathematics {
    /*
     * Algorithm to calculate the largest free rectangles space in a a region 
     * where rectangles have been placed. 
     * See: 
     * http://www.drdobbs.com/database/binary-space-partitioning/184410528
     * http://www.drdobbs.com/cpp/rectangular-binary-space-partitioning/184410528?pgno=4
     * 
     */
    public class LargestFreeRectangles {

        /// <summary>
        /// Returns true when the given axis-aligned edge touches this free rectangle. A vertical
        /// edge (X1 == X2) is tested against the left and right sides, a horizontal edge (Y1 == Y2)
        /// against the top and bottom. The edge counts if it spans the whole rectangle or one of
        /// its ends falls strictly inside it.
        /// </summary>
        protected bool IsRectangleModifiedByEdge(Rectangle rectangle, int X1, int Y1, int X2, int Y2)
        {
            var intersect = false;

            if(X1 == X2 && X1 >= rectangle.Left && X1 <= rectangle.Right)
            {
                if( Y1<= rectangle.Top && Y2 >= rectangle.Bottom )
                {
                    // Rectangle is fully inside Y1 Y2  
                    // We should remove the rectangle of the set
                    intersect = true;

                }else if( (Y1 > rectangle.Top && Y1 < rectangle.Bottom) || 
                          (Y2 > rectangle.Top && Y2 < rectangle.Bottom))
                {

                    // A max or min of Y1 Y2 intersect with the rectangle, 
                    // We should remove the rectangle of the set and create 
                    // a new one reduced to the edge intersection 
                    intersect = true;
                }
                
            }
            // Not an else: a zero-length edge (X1 == X2 and Y1 == Y2) is tested against both axes.
            if (Y1 == Y2 && Y1 >= rectangle.Top && Y1 <= rectangle.Bottom)
            {
                if (X1<= rectangle.Left && X2 >= rectangle.Right)
                {
                    // Rectangle is fully inside X1 X2  
                    // We should remove the rectangle of the set
                    intersect = true;

                }else if((X1 > rectangle.Left && X1 < rectangle.Right) ||
                        (X2 > rectangle.Left && X2 < rectangle.Right))
                {
                    // A max or min of X1 X2 intersect with the rectangle, 
                    // We should remove the rectangle of the set and create 
                    // a new one reduced to the edge intersection 
                    intersect = true;
                }

            }
            return intersect;
        }

        /// <summary>
        /// Keeps the part of the rectangle to the right of a vertical edge. For example, rectangle
        /// (0,0,100,50) with the edge at x=30 gives (30,0,70,50).
        /// </summary>
        protected Rectangle LeftReducedRectangle(Rectangle rectangle, int X1, int Y1, int X2, int Y2)
        {
            var x = Math.Max(X1, X2);
            var y = rectangle.Right;
            var top = rectangle.Top;
            var bottom = rectangle.Bottom;
            return new Rectangle(new Point(x, top), new Size(y-x,  bottom-top));
        }

        /// <summary>
        /// Keeps the part to the left of a vertical edge. If the edge lies at or before Left, the
        /// width is zero or negative, and such rectangles are dropped later.
        /// </summary>
        protected Rectangle RightReducedRectangle(Rectangle rectangle, int X1, int Y1, int X2, int Y2)
        {
            var x = rectangle.Left;
            var y = Math.Max(X1, X2);
            var top = rectangle.Top;
            var bottom = rectangle.Bottom;
            return new Rectangle(new Point(x, top), new Size(y-x,  bottom-top));
        }

        /// <summary>
        /// Keeps the part below a horizontal edge. For example, (0,0,100,50) with the edge at y=20
        /// gives (0,20,100,30).
        /// </summary>
        protected Rectangle TopReducedRectangle(Rectangle rectangle, int X1, int Y1, int X2, int Y2)
        {
            var x = rectangle.Left;
            var y = rectangle.Right;
            var top = Math.Max(Y1, Y2);
            var bottom= rectangle.Bottom;
            return new Rectangle(new Point(x, top), new Size(y-x,  bottom-top));
        }

        /// <summary>
        /// Keeps the part above a horizontal edge, from Top down to the edge.
        /// </summary>
        protected Rectangle BottomReducedRectangle(Rectangle rectangle, int X1, int Y1, int X2, int Y2)
        {
            var x = rectangle.Left;
            var y = rectangle.Right;
            var top = rectangle.Top;
            var bottom = Math.Max(Y1, Y2);
            return new Rectangle(new Point(x, top), new Size(y-x,  bottom-top));
        }

        /*
         *   LargestFreeRectanglesSet -- works with a parent rectangle and a list of child 
         *   rectangles placed inside it.
         *   
         *   It calculates the set of free rectangles beside with the child rectangles,
         * 
         *   Restriction: The rectangles must not overlap, and the right and lower edge lines are not part of it.
         */
        public ISet<Rectangle> LargestFreeRectanglesSet(Rectangle parent, List<Rectangle> rectangles) {
            // Starts with the whole parent as one free rectangle. With an empty child list, the
            // parent alone is returned.
            ISet<Rectangle> res = new HashSet<Rectangle>();

            // Add the parent rectangle to the set of free rectangles
            res.Add(parent);

            var deletedRectangles = new HashSet<Rectangle>();
            var createdRectangles = new HashSet<Rectangle>();
            var intersectedRectangles = new HashSet<Rectangle>();

            // Iterate over all child rectangles.
            foreach (var child in rectangles)
            {
                deletedRectangles.Clear();
                createdRectangles.Clear();
                intersectedRectangles.Clear();

                foreach (var freeRect in res)
                {
                    // Containment is inclusive on all four sides, so a child exactly equal to a
                    // free rectangle removes it.
                    if (child.Left <= freeRect.Left && child.Top <= freeRect.Top && 
                        child.Right >= freeRect.Right  && child.Bottom >= freeRect.Bottom)
                    {
                        // the free rectangle is fully covered by the child rectangle.
                        // remove this rectangle from the definitive list
                        deletedRectangles.Add(freeRect);
                    }

                    // Only the right edge is collected in this first pass. The bottom, left and
                    // top passes follow after the covered-rectangle check.
                    if (IsRectangleModifiedByEdge(freeRect, child.Right, child.Top, child.Right, child.Bottom))
                    {
                        // Add element for later reduction
                        intersectedRectangles.Add(freeRect);
                    }
                }
                // When any free rectangle is fully covered, it is removed before the edge
                // reductions, which still apply to every other free rectangle.
                if (deletedRectangles.Count > 0)
                {
                    res.ExceptWith(deletedRectangles);
                    intersectedRectangles.ExceptWith(deletedRectangles);
                }

                // check with right side
                // add left reduced rectangles to the definitive list
                foreach (var intersectedFreeRect in intersectedRectangles)
                {
                    var newSurface = LeftReducedRectangle(intersectedFreeRect,
                                                          child.Right, child.Top, child.Right, child.Bottom);
                    createdRectangles.Add(newSurface);
                }
                // A rectangle cut by several edges is reduced once per edge from the same
                // original. The later ExceptWith removes the original only once.
                deletedRectangles.UnionWith(intersectedRectangles);
                intersectedRectangles.Clear();

                // check with bottom
                // add top reduced rectangles to the definitive list
                foreach (var freeRect in res)
                {
                    // The later passes scan res, which still holds the unreduced rectangles. The
                    // pieces in createdRectangles are not cut again by the remaining edges.
                    if (IsRectangleModifiedByEdge(freeRect, child.Left, child.Bottom, child.Right, child.Bottom))
                    {
                        // Add element for later reduction
                        intersectedRectangles.Add(freeRect);
                    }

                }
                foreach (var intersectedFreeRect in intersectedRectangles)
                {
                    var newSurface = TopReducedRectangle(intersectedFreeRect,
                                                          child.Left, child.Bottom, child.Right, child.Bottom);
                    createdRectangles.Add(newSurface);
                }
                deletedRectangles.UnionWith(intersectedRectangles);
                intersectedRectangles.Clear();

                // check with left
                // add right reduced rectangles to the definitive list
                foreach (var freeRect in res)
                {
                    if (IsRectangleModifiedByEdge(freeRect, child.Left, child.Top, child.Left, child.Bottom))
                    {
                        // Add element for later reduction
                        intersectedRectangles.Add(freeRect);
                    }

                }
                foreach (var intersectedFreeRect in intersectedRectangles)
                {
                    var newSurface = RightReducedRectangle(intersectedFreeRect,
                                                          child.Left, child.Top, child.Left, child.Bottom);
                    createdRectangles.Add(newSurface);
                }
                deletedRectangles.UnionWith(intersectedRectangles);
                intersectedRectangles.Clear();

                // check with top
                // add bottom reduced rectangles to the definitive list
                foreach (var freeRect in res)
                {
                    if (IsRectangleModifiedByEdge(freeRect, child.Left, child.Top, child.Right, child.Top))
                    {
                        // Add element for later reduction
                        intersectedRectangles.Add(freeRect);
                    }

                }
                foreach (var intersectedFreeRect in intersectedRectangles)
                {
                    var newSurface = BottomReducedRectangle(intersectedFreeRect,
                                                          child.Left, child.Top, child.Right, child.Top);
                    createdRectangles.Add(newSurface);
                }
                // All originals are removed first and then all new pieces are added. If the order
                // were reversed, a new piece equal to an original would be deleted.
                deletedRectangles.UnionWith(intersectedRectangles);

                // Remove the free rectangles that has been modified.
                res.ExceptWith(deletedRectangles);

                // Add reduces rectangles
                res.UnionWith(createdRectangles);


                // Finally remove free rectangle contained on others free rectangles
                var contaiedOnOthersContainer = new HashSet<Rectangle>();
                // ElementAt on a HashSet walks the set from the start each time, so this double
                // loop is cubic in the set size.
                for (var first = 0; first < res.Count; first++)
                {
                    var firstRect = res.ElementAt(first);
                    // Zero or negative sizes come from reducing against an edge outside the
                    // rectangle. Such pieces are dropped.
                    if(firstRect.Width <= 0 || firstRect.Height <= 0)
                    {
                        // invalid rectangle, force to be deleted
                        contaiedOnOthersContainer.Add(firstRect);
                        continue;
                    }
                    for (var second = first+1; second < res.Count; second++)
                    {
                        var secondRect = res.ElementAt(second);
                        // Identical rectangles cannot both be present because the set removes
                        // duplicates, so only strict or equal containment is pruned here.
                        if (firstRect.Left <= secondRect.Left && firstRect.Top <= secondRect.Top && 
                            firstRect.Right >= secondRect.Right && firstRect.Bottom >= secondRect.Bottom)
                        {
                            contaiedOnOthersContainer.Add(secondRect);
                        }else if(secondRect.Left <= firstRect.Left && secondRect.Top <= firstRect.Top &&
                                secondRect.Right >= firstRect.Right && secondRect.Bottom >= firstRect.Bottom)
                        {
                            contaiedOnOthersContainer.Add(firstRect);
                        }
                    }
                }
                // Pruning happens after each child, so the next child sees only maximal free
                // rectangles.
                res.ExceptWith(contaiedOnOthersContainer);
            }

            return res;
        }

        /*
         *   FreeRectangle -- returns the smallest free rectangle able to hold the target size,
         *   or null when no free rectangle is large enough.
         */
        public Rectangle? FreeRectangle(Rectangle parent, List<Rectangle> rectangles, Rectangle target) {
            // Stays null when the parent holds no free rectangle that can fit the target,
            // including when children cover all of it.
            Rectangle? res = null;
            var freeRectangles = LargestFreeRectanglesSet(parent, rectangles).ToArray();
            // Sorts ascending by area, so the first rectangle that fits is the smallest by area,
            // not necessarily the tightest in shape.
            Array.Sort(freeRectangles, new SurfaceComparer());
            foreach (var freeRect in freeRectangles)
            {
                if (target.Width <= freeRect.Width && target.Height <= freeRect.Height)
                {
                    res = freeRect;
                    break;
                }
            }
            return res;
        }

        private class SurfaceComparer : IComparer<Rectangle> {
            public int Compare(Rectangle x, Rectangle y) {
                // Area difference by subtraction. A negative result means x is smaller. Very large
                // areas could overflow int.
                return x.Size.Width * x.Size.Height - y.Size.Width * y.Size.Height;
            }
        }
    }
}
