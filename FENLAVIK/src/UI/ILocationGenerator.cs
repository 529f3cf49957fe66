/*
 * Picks a point for a target rectangle inside a parent rectangle, given a list of existing
 * rectangles.
 */
using System.Collections.Generic;
using System.Drawing;

namespace FENLAVIK.UI
{
	public interface ILocationGenerator
	{
		Point GetLocation(Rectangle parent, List<Rectangle> rectangles, Rectangle target);
	}
}
