/*
 * View for one channel. It shows the channel's color and name, holds its signal plot, links back
 * to its presenter and raises Disposed.
 */
using System;
using System.Drawing;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel
{
    public interface ITriggerLoggerChannelView
    {
        Color ChannelColor { get; set; }
        string ChannelName { get; set; }

        event EventHandler Disposed;

        FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.Plot.ISignalView SignalView { get; }

        ITriggerLoggerChannelPresenter Presenter { get; set; }
    }
}
