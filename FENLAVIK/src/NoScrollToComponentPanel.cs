using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK
{
    /// <summary>
    /// Scrollable panel that keeps its scroll position when a child gets the focus, so clicking a
    /// widget does not jump the canvas to show the whole widget.
    /// </summary>
    public class NoScrollToComponentPanel : Panel
    {
        protected override Point ScrollToControl(Control activeControl)
        {
            return this.AutoScrollPosition;
        }
    }
}
