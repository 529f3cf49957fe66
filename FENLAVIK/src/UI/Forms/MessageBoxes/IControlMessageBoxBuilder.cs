/*
 * Fluent builder for a message box that holds a custom control. Each setter returns the builder so
 * calls can be chained. ShowDialog returns a result typed by T, while ControlMessageBox returns
 * the box itself.
 */
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.MessageBoxes
{
	public interface IControlMessageBoxBuilder<T>
	{
		IControlMessageBoxBuilder<T> SetText(string text);

		IControlMessageBoxBuilder<T> SetTitle(string title);

		IControlMessageBoxBuilder<T> SetContent(Control content);

		IControlMessageBoxBuilder<T> SetButtons(MessageBoxButtons buttons);

		IControlMessageBoxBuilder<T> SetIcon(MessageBoxIcon icon);

		IControlMessageBoxBuilder<T> SetShowCheckBox(bool showCheckBox);

		ControlMessageBox ControlMessageBox();

		ControlMessageBoxResult<T> ShowDialog();
	}
}
