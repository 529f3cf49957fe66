using System;
using System.Windows.Forms;

using JR.Utils.GUI.Forms;

using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Views.MessageBoxes;

namespace FENLAVIK.UI.Forms.MessageBoxes
{
	/// <summary>
	/// Every dialog runs on the thread that owns the given control. The Show methods and the file
	/// dialogs read their result right after InvokeIfRequired, so they rely on it running the
	/// lambda before it returns. The Display methods go through InvokeAsync and give no result
	/// back.
	/// </summary>
	public class ControlMessageBoxDialog : IExtendedMessageBoxDialog, IMessageBoxDialog
	{
		private Control Control { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlMessageBoxDialog"/> class.
		/// </summary>
		/// <param name="control">The control whose thread shows the dialogs.</param>
		/// <exception cref="System.ArgumentNullException">control is null</exception>
		public ControlMessageBoxDialog(Control control)
		{
			Control = control ?? throw new ArgumentNullException("Control is null");
		}

		/// <summary>
		/// Shows a message box on the thread of the control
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
			// Stays No if the box is never shown.
			var result = DialogResult.No;
			Control.InvokeIfRequired(() =>
			{
			   result = MessageBox.Show(text, title, buttons, icon);
			});
			return result;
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
			// With cancelable set, a Cancel button is added, and Escape or the close button then
			// return DialogResult.Cancel. A YesNo box alone returns only Yes or No.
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
			// Exclamation shares its value with MessageBoxIcon.Warning, so this box shows the same
			// icon as the warning methods.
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
		/// Displays a message box asynchronously on the thread of the control
		/// </summary>
		/// <param name="text">The text to display in the message box.</param>
		/// <param name="title">The title of the message box.</param>
		/// <param name="buttons">The buttons to display in the message box.</param>
		/// <param name="icon">The icon to display in the message box.</param>
		public void DisplayMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			// Not awaited, so the user's answer never reaches the caller.
			Control.InvokeAsync(() =>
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
			// A YesNo box whose answer is discarded. Use ShowQuestion when the choice matters.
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
		/// Shows a flexible message box on the thread of the control
		/// </summary>
		/// <param name="text">The text to display in the message box.</param>
		/// <param name="title">The title of the message box.</param>
		/// <param name="buttons">The buttons to display in the message box.</param>
		/// <param name="icon">The icon to display in the message box.</param>
		/// <returns>
		/// A dialog result
		/// </returns>
		public DialogResult FlexibleBoxShowMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			// Same threading as ShowMessageBox, and only the box type differs.
			var result = DialogResult.No;
			Control.InvokeIfRequired(() =>
			{
				result = FlexibleMessageBox.Show(text, title, buttons, icon);
			});
			return result;
		}

		/// <summary>
		/// Shows an informational message box as flexible message box
		/// </summary>
		/// <param name="text">The text to display in the message box.</param>
		/// <param name="title">The title of the message box.</param>
		/// <returns>A dialog result</returns>
		public DialogResult FlexibleBoxShowInformation(string text, string title)
		{
			return FlexibleBoxShowMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Shows a warning message box as flexible message box
		/// </summary>
		/// <param name="text">The text to display in the message box.</param>
		/// <param name="title">The title of the message box.</param>
		/// <returns>A dialog result</returns>
		public DialogResult FlexibleBoxShowWarning(string text, string title)
		{
			return FlexibleBoxShowMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Displays a flexible message box asynchronously on the thread of the control
		/// </summary>
		/// <param name="text">The text to display in the message box.</param>
		/// <param name="title">The title of the message box.</param>
		/// <param name="buttons">The buttons to display in the message box.</param>
		/// <param name="icon">The icon to display in the message box.</param>
		public void FlexibleBoxDisplayMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			Control.InvokeAsync(() =>
			{
				FlexibleMessageBox.Show(text, title, buttons, icon);
			});
		}

		/// <summary>
		/// Displays an informational flexible message box
		/// </summary>
		/// <param name="text">The text to display in the message box.</param>
		/// <param name="title">The title of the message box.</param>
		public void FlexibleBoxDisplayInformation(string text, string title)
		{
			FlexibleBoxDisplayMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Displays a warning flexible message box
		/// </summary>
		/// <param name="text">The text to display in the message box.</param>
		/// <param name="title">The title of the message box.</param>
		public void FlexibleBoxDisplayWarning(string text, string title)
		{
			FlexibleBoxDisplayMessageBox(text, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Opens a save file dialog
		/// </summary>
		/// <returns>Filename, otherwise null</returns>
		public string SaveFileDialog()
		{
			// No filter, so every file is listed.
			return SaveFileDialog("", 0);
		}

		/// <summary>
		/// Opens a save file dialog
		/// </summary>
		/// <param name="filter">Filter of the dialog</param>
		/// <param name="filterIndex">Index of the filter</param>
		/// <returns>Filename, otherwise null</returns>
		public string SaveFileDialog(string filter, int filterIndex)
		{
			// filterIndex is one-based, as FileDialog.FilterIndex is. With "Text|*.txt|All|*.*", 2
			// selects All. An empty path keeps the dialog's default folder.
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
			Control.InvokeIfRequired(() =>
			{
				// RestoreDirectory puts the process's current directory back after the dialog
				// closes, so relative paths used elsewhere keep resolving as before. The open
				// dialog below leaves it unset.
				var dialog = new SaveFileDialog
				{
					Filter = filter,
					FilterIndex = filterIndex,
					RestoreDirectory = true,
				};
				// A null or empty path leaves the initial folder to the dialog.
				if (!string.IsNullOrEmpty(path))
				{
					dialog.InitialDirectory = path;
				}
				// Cancelling or closing the dialog leaves result null.
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					result = dialog.FileName;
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
			return OpenFileDialog("", 0);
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
			Control.InvokeIfRequired(() =>
			{
				// Without RestoreDirectory, picking a file here can change the process's current
				// directory.
				var dialog = new OpenFileDialog
				{
					Filter = filter,
					FilterIndex = filterIndex,
				};
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					result = dialog.FileName;
				}
			});
			return result;
		}
	}
}
