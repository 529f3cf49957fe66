using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.ScrollBar
{
    /// <summary>
    /// Horizontal styled scroll bar; the minimum is at the left.
    /// </summary>
    public class StyledHScrollBar : StyledScrollBar
    {
        public StyledHScrollBar() : base(ScrollOrientation.HorizontalScroll)
        {
        }

        protected override Size DefaultSize => new Size(80, SystemInformation.HorizontalScrollBarHeight);
    }
}
