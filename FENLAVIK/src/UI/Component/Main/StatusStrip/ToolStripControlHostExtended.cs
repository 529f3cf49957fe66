using System;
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
            // The host holds nothing that needs a finalizer. Mono's host disposes its control even
            // when finalized, off the UI thread, which fails at process exit.
            GC.SuppressFinalize(this);
        }
    }
}
