using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.MessageBoxes
{
    /// <summary>
    /// Content of an input dialog: a prompt label over a text box. Keys pressed in the text box
    /// are raised as this control's KeyDown.
    /// </summary>
    public class InputBox : UserControl
    {
        private readonly Label label;
        private readonly TextBox textBox;

        public string Label
        {
            get => label.Text;
            set => label.Text = value;
        }

        public string Input
        {
            get => textBox.Text;
            set => textBox.Text = value;
        }

        public InputBox()
        {
            label = new Label
            {
                Dock = DockStyle.Top,
                AutoSize = false,
                Height = 24,
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = Theme.TextPrimary,
            };
            textBox = new TextBox
            {
                Dock = DockStyle.Top,
                BackColor = Theme.SurfaceInput,
                ForeColor = Theme.TextOnLight,
            };
            textBox.KeyDown += (sender, e) => OnKeyDown(e);

            Padding = new Padding(5);
            Height = 64;
            // Docked controls stack in reverse order of adding, so the label ends up on top.
            Controls.Add(textBox);
            Controls.Add(label);
        }

        /// <summary>
        /// Puts the caret in the text box with its text selected.
        /// </summary>
        public void FocusInput()
        {
            textBox.Focus();
            textBox.SelectAll();
        }
    }
}
