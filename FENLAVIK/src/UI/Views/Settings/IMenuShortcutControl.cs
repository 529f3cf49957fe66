/*
 * Menu shortcut row. The presenter sets its name, display text and option list, and Assign carries
 * an int back.
 */
using System;
using System.Windows.Forms;
using FENLAVIK.UI.Views.Generic;
using FENLAVIK.UI.Views.MessageBoxes;

namespace FENLAVIK.UI.Views.Settings
{
	public interface IMenuShortcutControl : IVisibilityChangeableView
	{
		object Tag { get; set; }

		event EventHandler Disposed;

		event EventHandler<int> Assign;

		IMessageBoxDialog DialogBuilder { get; }

		void SetShortcutName(string name);

		void SetShortcutDisplayText(string text);

		void SetShortcutOptions(string[] options);
	}
}
