/*
 * Main status strip view. It exposes fixed labels for connection info, Rx, Tx, power cycle,
 * playback, calibration file, autotune and logging. It also has methods that create extra labels
 * and separators, a separate set of methods for warning items, and a call that clears those
 * warning items.
 */
using System;

namespace FENLAVIK.UI.Views.Main.StatusStrip
{
    public interface IMEStatusStripView
    {
        event EventHandler Disposed;
        
        IConnectionInfoView ConnectionInfoView { get; }

        ILabelControlView Rx { get; }

        ILabelControlView Tx { get; }

        ILabelControlView PowerCycle { get; }

        ILabelControlView PlaybackMode { get; }

        ILabelControlView CalibrationFile { get; }

        ILabelControlView Autotune { get; }

        ILabelControlView Logging { get; }

		void CreateSeparator();

		ILabelControlView CreateLabel();

		ILabelControlView CreateLabel(string text, string tooltip);

		void ClearWarningItems();

		void CreateWarningSeparator();

		ILabelControlView CreateWarningLabel(string text, string tooltip);
	}
}
