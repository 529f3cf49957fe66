using System.Drawing;
using System.Windows.Forms;
using FENLAVIK.UI.Views.Main.StatusStrip;

namespace FENLAVIK.UI.Component.Main.StatusStrip
{
    /// <summary>
    /// Connection area of the status strip: the channel list and the connection status label.
    /// </summary>
    public class ConnectionInfo : UserControl, IConnectionInfoView
    {
        private readonly ComboBoxControl comboBox;
        private readonly LabelControl label;

        public IComboBoxControlView ComboBox => comboBox;

        public ILabelControlView Label => label;

        public ConnectionInfo()
        {
            BackColor = Theme.StatusStripGeneralBack;
            Margin = Padding.Empty;
            comboBox = new ComboBoxControl { Location = new Point(0, 1), Width = 110 };
            label = new LabelControl { Location = new Point(comboBox.Right + 2, 0), Width = 180, Cursor = Cursors.Hand };
            Controls.Add(comboBox);
            Controls.Add(label);
            Size = new Size(label.Right, label.Height);
        }
    }
}
