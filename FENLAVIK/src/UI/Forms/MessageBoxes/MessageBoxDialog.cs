using System.Windows.Forms;

using FENLAVIK.UI.Views.MessageBoxes;

namespace FENLAVIK.UI.Forms.MessageBoxes
{
    /// <summary>
    /// Routes every dialog through TaskDispatcher.ExecuteAction and reads results right after that
    /// call, so it relies on the action having run by then. A null dispatcher is accepted here and
    /// fails on the first dialog.
    /// </summary>
    public class MessageBoxDialog : IMessageBoxDialog
    {
        protected UI.Dispatcher.TaskDispatcher TaskDispatcher { get; private set; }

        public MessageBoxDialog(UI.Dispatcher.TaskDispatcher taskDispatcher)
        {
            TaskDispatcher = taskDispatcher;
        }

        /// <summary>
        /// Shows a message box through the task dispatcher
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="title">The title of the message box.</param>
        /// <param name="buttons">The buttons to display in the message box.</param>
        /// <param name="icon">The icon to display in the message box.</param>
        /// <returns>
        /// A dialog result
        /// </returns>
        public DialogResult ShowMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Stays No if the action never runs.
            DialogResult messageBoxResult = DialogResult.No;
            TaskDispatcher.ExecuteAction(() =>
            {
                messageBoxResult = MessageBox.Show(text, title, buttons, icon);
            });
            return messageBoxResult;
        }

        /// <summary>
        /// Shows a question message box
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="title">The title of the message box.</param>
        /// <param name="cancelable">if the message box should be cancelable (Cancel button showed)</param>
        /// <returns>
        /// A dialog result
        /// </returns>
        public DialogResult ShowQuestion(string text, string title, bool cancelable = false)
        {
            // cancelable adds a Cancel button, and Escape and the close button then return
            // DialogResult.Cancel.
            return ShowMessageBox(text, title, cancelable ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }


        /// <summary>
        /// Shows a question message box icon warning
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="title">The title of the message box.</param>
        /// <param name="cancelable">if the message box should be cancelable (Cancel button showed)</param>
        /// <returns>
        /// A dialog result
        /// </returns>
        public DialogResult ShowQuestionWithWarning(string text, string title, bool cancelable = false)
        {
            // Exclamation shares its value with MessageBoxIcon.Warning.
            return ShowMessageBox(text, title, cancelable ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Shows a question message box icon stop
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="title">The title of the message box.</param>
        /// <param name="cancelable">if the message box should be cancelable (Cancel button showed)</param>
        /// <returns>
        /// A dialog result
        /// </returns>
        public DialogResult ShowQuestionWithStop(string text, string title, bool cancelable = false)
        {
            return ShowMessageBox(text, title, cancelable ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo, MessageBoxIcon.Stop);
        }

        /// <summary>
        /// Shows an error message box icon stop
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="title">The title of the message box.</param>
        /// <returns>
        /// A dialog result
        /// </returns>
        public DialogResult ShowError(string text, string title)
        {
            // Stop shares its value with MessageBoxIcon.Error and Hand.
            return ShowMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }

        /// <summary>
        /// Shows an informational message box
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="title">The title of the message box.</param>
        /// <returns>
        /// A dialog result
        /// </returns>
        public DialogResult ShowInformation(string text, string title)
        {
            return ShowMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Displays a message box through the task dispatcher
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="title">The title of the message box.</param>
        /// <param name="buttons">The buttons to display in the message box.</param>
        /// <param name="icon">The icon to display in the message box.</param>
        public void DisplayMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Uses the same ExecuteAction call as ShowMessageBox, so whether the caller waits
            // depends on the dispatcher. Only the answer is dropped.
            TaskDispatcher.ExecuteAction(() =>
            {
                MessageBox.Show(text, title, buttons, icon);
            });
        }

        /// <summary>
        /// Displays a question message box
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="title">The title of the message box.</param>
        public void DisplayQuestion(string text, string title)
        {
            // The Yes/No answer is discarded. Use ShowQuestion when the choice matters.
            DisplayMessageBox(text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Displays an error message box
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="title">The title of the message box.</param>
        public void DisplayError(string text, string title)
        {
            DisplayMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }

        /// <summary>
        /// Displays an informational message box
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="title">The title of the message box.</param>
        public void DisplayInformation(string text, string title)
        {
            DisplayMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Opens a save file dialog
        /// </summary>
        /// <returns>Filename, otherwise null</returns>
        public string SaveFileDialog()
        {
            // No filter, so every file is listed.
            return SaveFileDialog("",0);
        }

        /// <summary>
        /// Opens a save file dialog
        /// </summary>
        /// <param name="filter">Filter of the dialog</param>
        /// <param name="filterIndex">Index of the filter</param>
        /// <returns>Filename, otherwise null</returns>
        public string SaveFileDialog(string filter, int filterIndex)
        {
            // filterIndex is one-based, as FileDialog.FilterIndex is. An empty path keeps the
            // dialog's default folder.
            return SaveFileDialog(string.Empty, filter, filterIndex);
        }

        /// <summary>
        /// Opens a save file dialog
        /// </summary>
        /// <param name="path">Path where to save</param>
        /// <param name="filter">Filter of the dialog</param>
        /// <param name="filterIndex">Index of the filter</param>
        /// <returns>Filename, otherwise null</returns>
        public string SaveFileDialog(string path, string filter, int filterIndex)
        {
            string result = null;
            TaskDispatcher.ExecuteAction(() =>
            {
                // RestoreDirectory restores the process's current directory after the dialog
                // closes. The open dialog below leaves it unset, so choosing a file there can move
                // it.
                var saveFileDialog = new SaveFileDialog
                {
                    Filter        = filter,
                    FilterIndex = filterIndex,
                    RestoreDirectory = true
                };
                // A null or empty path leaves the initial folder to the dialog.
                if (!string.IsNullOrEmpty(path))
                {
                    saveFileDialog.InitialDirectory = path;
                }
                // Cancelling or closing the dialog leaves result null.
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    result = saveFileDialog.FileName;
                }
            });
            return result;
        }

        /// <summary>
        /// Opens an open file dialog. It creates a new dialog and assigns the settings. Returns the path with the file name.
        /// </summary>
        /// <returns>Filename, otherwise null</returns>
        public string OpenFileDialog()
        {
            return OpenFileDialog("",0);
        }

        /// <summary>
        /// Opens an open file dialog. It creates a new dialog and assigns the settings. Returns the path with the file name.
        /// </summary>
        /// <param name="filter">Filter of the dialog</param>
        /// <param name="filterIndex">Index of the filter</param>
        /// <returns>Filename, otherwise null</returns>
        public string OpenFileDialog(string filter, int filterIndex)
        {
            string result = null;
            TaskDispatcher.ExecuteAction(() =>
            {
                var openFileDialog = new OpenFileDialog
                {
                    Filter = filter,
                    FilterIndex = filterIndex
                };
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    result = openFileDialog.FileName;
                }
            });
            return result;
        }
    }
}
