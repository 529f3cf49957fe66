/*
 * Editable shortcut row. Key presses in its text box are reported, the presenter sets the name,
 * edit text and display text, and Assign carries a bool.
 */
using System;
using System.Windows.Forms;
using FENLAVIK.UI.Views.Generic;
using FENLAVIK.UI.Views.MessageBoxes;

namespace FENLAVIK.UI.Views.Settings
{
	public interface IShortcutControl : IVisibilityChangeableView
	{
		event EventHandler Disposed;

		event KeyEventHandler TextBoxKeyDown;

		event EventHandler<bool> Assign;

		object Tag { get; set; }

		IMessageBoxDialog DialogBuilder { get; }

		void SetShortcutName(string name);

		void SetShortcutEditText(string text);

		void SetShortcutDisplayText(string text);
	}
}
