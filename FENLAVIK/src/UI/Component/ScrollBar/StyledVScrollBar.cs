using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.ScrollBar
{
    /// <summary>
    /// Vertical styled scroll bar; the minimum is at the top.
    /// </summary>
    public class StyledVScrollBar : StyledScrollBar
    {
        public StyledVScrollBar() : base(ScrollOrientation.VerticalScroll)
        {
        }

        protected override Size DefaultSize => new Size(Theme.NavigationScrollbarWidth, 80);
    }
}
