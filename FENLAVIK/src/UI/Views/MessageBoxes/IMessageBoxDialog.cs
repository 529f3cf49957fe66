/*
 * Dialog service that views hand to presenters. Save and open pickers return a path string. Show
 * methods return the button the user chose as a DialogResult, and Display methods show the same
 * kinds of boxes without returning a result.
 */
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.MessageBoxes
{
    public interface IMessageBoxDialog
    {
        string SaveFileDialog();

        string SaveFileDialog(string filter, int filterIndex);

        string SaveFileDialog(string path, string filter, int filterIndex);

        string OpenFileDialog();

        string OpenFileDialog(string filter, int filterIndex);

        DialogResult ShowMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon);

        /// <summary>
        /// When the cancelable argument is omitted it defaults to false; the two question variants
        /// below use the same default.
        /// </summary>
        DialogResult ShowQuestion(string text, string title, bool cancelable = false);

        DialogResult ShowQuestionWithWarning(string text, string title, bool cancelable = false);

		DialogResult ShowQuestionWithStop(string text, string title, bool cancelable = false);

		DialogResult ShowError(string text, string title);

        DialogResult ShowInformation(string text, string title);

        void DisplayMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon);

        void DisplayQuestion(string text, string title);

        void DisplayError(string text, string title);

        void DisplayInformation(string text, string title);
    }
}
