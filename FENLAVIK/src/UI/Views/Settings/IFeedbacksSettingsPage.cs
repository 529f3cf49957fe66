/*
 * Feedback settings page. Three events apply warning presets, and the presenter sets delay choices
 * and warning rows, reads them back and shows validation errors.
 */
using System;
using System.Collections.Generic;
using FENLAVIK.UI.Model.Settings.Feedbacks;

namespace FENLAVIK.UI.Views.Settings
{
	public interface IFeedbacksSettingsPage
	{
		event EventHandler Disposed;

		event EventHandler EnableAllWarnings;

		event EventHandler TypicalWarnings;

		event EventHandler DisableWarnings;

		void SetAvailableDelays(int[] delays);

		void SetDelay(int delay);

		int GetDelay();

		void SetWarningRows(IEnumerable<DataLinkWarningViewRow> rows);

		DataLinkWarningViewRow[] GetWarningRows();

		void ShowValidationError(string message);
	}
}
