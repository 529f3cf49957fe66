using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Main.StatusStrip
{
    /// <summary>
    /// Strip item hosting a control. The item takes the size of the control and follows it when
    /// the control is resized.
    /// </summary>
    public class ToolStripControlHostExtended : ToolStripControlHost
    {
        public ToolStripControlHostExtended(Control control) : base(control)
        {
            AutoSize = false;
            Size = control.Size;
            Margin = new Padding(1, 1, 1, 1);
            control.SizeChanged += (sender, e) => Size = control.Size;
        }
    }
}
