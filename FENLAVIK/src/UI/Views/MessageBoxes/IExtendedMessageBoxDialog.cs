/*
 * Adds FlexibleBox variants of the general, information and warning boxes. The Show forms return
 * the user's DialogResult, while the Display forms return nothing.
 */
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.MessageBoxes
{
    public interface IExtendedMessageBoxDialog : IMessageBoxDialog
    {
        DialogResult FlexibleBoxShowMessageBox(string text, string title, MessageBoxButtons buttons,
            MessageBoxIcon icon);

        DialogResult FlexibleBoxShowInformation(string text, string title);

        DialogResult FlexibleBoxShowWarning(string text, string title);

        void FlexibleBoxDisplayMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon);

        void FlexibleBoxDisplayInformation(string text, string title);

        void FlexibleBoxDisplayWarning(string text, string title);


    }
}
