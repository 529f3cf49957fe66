/*
 * General settings page; its only member is the disposal event.
 */
using System;

namespace FENLAVIK.UI.Views.Settings
{
	public interface IGeneralSettingsPage
	{
		event EventHandler Disposed;
	}
}
