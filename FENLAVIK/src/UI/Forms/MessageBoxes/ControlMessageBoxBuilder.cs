using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.MessageBoxes
{
	/// <summary>
	/// Fluent builder. Each setter returns this same instance, so calls chain and a later call
	/// overwrites an earlier one.
	/// </summary>
	public class ControlMessageBoxBuilder<T> : IControlMessageBoxBuilder<T>
	{
		private string Text { get; set; }
		private string Title { get; set; }
		private Control Content { get; set; }
		private MessageBoxButtons Buttons { get; set; }
		private MessageBoxIcon Icon { get; set; }
		private bool ShowCheckBox { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlMessageBoxBuilder{T}"/> class.
		/// </summary>
		public ControlMessageBoxBuilder()
		{
			// Defaults are empty text and title, an OK button, no icon, no content and no
			// checkbox.
			Text = "";
			Title = "";
			Buttons = MessageBoxButtons.OK;
			Icon = MessageBoxIcon.None;
		}

		/// <summary>
		/// Sets the message box title.
		/// </summary>
		/// <param name="title">The title</param>
		/// <returns>The message box builder</returns>
		public IControlMessageBoxBuilder<T> SetTitle(string title)
		{
			Title = title;
			return this;
		}

		/// <summary>
		/// Sets the message box buttons.
		/// </summary>
		/// <param name="buttons">The buttons</param>
		/// <returns>The message box builder</returns>
		public IControlMessageBoxBuilder<T> SetButtons(MessageBoxButtons buttons)
		{
			Buttons = buttons;
			return this;
		}

		/// <summary>
		/// Sets the control to show in the message box.
		/// </summary>
		/// <param name="content">The content</param>
		/// <returns>The message box builder</returns>
		public IControlMessageBoxBuilder<T> SetContent(Control content)
		{
			Content = content;
			return this;
		}

		/// <summary>
		/// Sets the icon of the message box.
		/// </summary>
		/// <param name="icon">The icon</param>
		/// <returns>The message box builder</returns>
		public IControlMessageBoxBuilder<T> SetIcon(MessageBoxIcon icon)
		{
			Icon = icon;
			return this;
		}

		/// <summary>
		/// Indicates to show a checkbox on the message box.
		/// </summary>
		/// <param name="showCheckBox">true if the checkbox must be shown</param>
		/// <returns>The message box builder</returns>
		public IControlMessageBoxBuilder<T> SetShowCheckBox(bool showCheckBox)
		{
			ShowCheckBox = showCheckBox;
			return this;
		}

		/// <summary>
		/// Sets the text of the message box.
		/// </summary>
		/// <param name="text">The text</param>
		/// <returns>The message box builder</returns>
		public IControlMessageBoxBuilder<T> SetText(string text)
		{
			Text = text;
			return this;
		}

		/// <summary>
		/// Constructs an instance of a control message box to show.
		/// </summary>
		/// <returns>The control message box</returns>
		public virtual ControlMessageBox ControlMessageBox()
		{
			// Content takes precedence, so when a control is set, Text is ignored.
			// SetContent(null) falls back to the text.
			if (Content != null)
			{
				return new ControlMessageBox(Content, Title, Buttons, Icon, ShowCheckBox);
			}
			return new ControlMessageBox(Text, Title, Buttons, Icon, ShowCheckBox);
		}

		/// <summary>
		/// Shows a control message box.
		/// </summary>
		/// <returns>The result of the message box</returns>
		public virtual ControlMessageBoxResult<T> ShowDialog()
		{
			// A new box is built on each call, so one builder can show several dialogs.
			var messageBox = ControlMessageBox();
			// Arguments evaluate left to right, so IsCheckBoxSelected is read after the dialog
			// closes. Result is always default(T) here, and only an override can supply one.
			return new ControlMessageBoxResult<T>(messageBox.ShowDialog(), messageBox.IsCheckBoxSelected, default(T));
		}
	}
}
