/*
 * Settings form that exposes its feedback, general and keyboard shortcut pages. It raises Save and
 * Disposed and can be closed.
 */
using System;
using FENLAVIK.UI.Views.MessageBoxes;

namespace FENLAVIK.UI.Views.Settings
{
	/// <summary>
	/// View for the general settings.
	/// </summary>
	public interface ISettingsView
	{
		event EventHandler Disposed;

		event EventHandler Save;

		IFeedbacksSettingsPage FeedbacksSettingsPage { get; }

		IGeneralSettingsPage GeneralSettingsPage { get; }

		IKeyboardShortcutsPage KeyboardShortcutsPage { get; }

		void CloseForm();
	}
}
