using FENLAVIK.UI.Views.Main.StatusStrip;

namespace FENLAVIK.UI.Component.Main.StatusStrip
{
    /// <summary>
    /// Strip item holding one LabelControl.
    /// </summary>
    [System.Windows.Forms.Design.ToolStripItemDesignerAvailability(System.Windows.Forms.Design.ToolStripItemDesignerAvailability.ToolStrip | System.Windows.Forms.Design.ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripLabelControl : ToolStripControlHostExtended
    {
        public ToolStripLabelControl() : base(new LabelControl()) { }

        public ILabelControlView CustomLabel
        {
            get { return this.Control as LabelControl; }
        }
    }
}
