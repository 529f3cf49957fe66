// Stand-in for the JR.Utils.GUI.Forms library with FlexibleMessageBox (not served by NuGet here): shows the text in the
// standard WinForms message box.
using System.Windows.Forms;

namespace JR.Utils.GUI.Forms
{
    public static class FlexibleMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
