/*
 * Shortcuts page that reports search text and creates group, key shortcut and menu shortcut
 * controls.
 */
using System;

namespace FENLAVIK.UI.Views.Settings
{
	public interface IKeyboardShortcutsPage
	{
		event EventHandler Disposed;

		event EventHandler<string> SearchTextChanged;

		IGroupControl CreateGroupControl();

		IShortcutControl CreateShortcutControl();

		IMenuShortcutControl CreateMenuShortcutControl();
	}
}
