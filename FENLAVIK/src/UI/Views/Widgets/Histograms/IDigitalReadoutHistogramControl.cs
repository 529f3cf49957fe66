/*
 * Histogram control contract exposing a settable time frame with its change notification, plus an
 * event requesting that a channel be added.
 */
using FENLAVIK.UI.Component.Widgets.Histograms;
using System;

namespace FENLAVIK.UI.Views.Widgets.Histograms {
    public interface IDigitalReadoutHistogramControl : IBasicControl {
        TimeFrame TimeFrame { get; set; }
        event EventHandler TimeFrameChanged;

        event EventHandler AddChannelClick;
    }
}
