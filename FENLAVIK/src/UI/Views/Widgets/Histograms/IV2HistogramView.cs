/*
 * Histogram view contract combining keyboard and mouse click events, a time frame with its change
 * event, an add-channel request and a factory for channel views.
 */
using FENLAVIK.UI.Component.Widgets.Histograms;
using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.Widgets.Histograms {
    public interface IV2HistogramView : IBasicControl {
        event KeyEventHandler KeyUp;
        event KeyEventHandler KeyDown;
        event KeyPressEventHandler KeyPress;
        event MouseEventHandler MouseClick;

        TimeFrame TimeFrame { get; set; }
        event EventHandler TimeFrameChanged;

        event EventHandler AddChannelClick;

        /// <summary>
        /// Returns a new channel view drawn in the given color.
        /// </summary>
        IV2HistogramChannelView CreateChannel(System.Drawing.Color color);
    }
}
