using FENLAVIK.Util.Mathematics;
using System.Collections.Generic;
using System.Drawing;

namespace FENLAVIK.UI
{
	/// <summary>
	/// Places a new widget in the smallest free area of the parent that holds its size; when no
	/// free area is large enough, it goes to the parent's top-left corner.
	/// </summary>
	public class LocationGenerator : ILocationGenerator
	{
		public Point GetLocation(Rectangle parent, List<Rectangle> rectangles, Rectangle target)
		{
			Rectangle? free = new LargestFreeRectangles().FreeRectangle(parent, rectangles, target);
			return free.HasValue ? free.Value.Location : parent.Location;
		}
	}
}
