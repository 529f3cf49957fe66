/*
 * Trigger logger view contract: one styled button with a click event, a scroll bar, and links to
 * the logger and synchronization presenters. It also has factories for data and event channel
 * views, plus ClearChannels.
 */
using System;
using System.Drawing;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger
{
    public interface ITriggerLoggerView
    {
        event EventHandler ButtonClick;

        Color ButtonBackColor { get; set; }
        Color ButtonMouseDownBackColor { get; set; }
        Color ButtonMouseOverBackColor { get; set; }
        Color ButtonBorderColor { get; set; }
        string ButtonText { get; set; }
        bool ButtonEnabled { get; set; }

        FENLAVIK.UI.Component.ScrollBar.IScrollBar ScrollBar { get; }

        ITriggerLoggerPresenter TriggerLoggerPresenter { get; set; }
        Channel.Components.Plot.ISignalSynchronizationPresenter SynchronizationPresenter { get; set; }

        Channel.ITriggerLoggerChannelView CreateChannelData();
        Channel.ITriggerLoggerChannelView CreateChannelEvents();
        void ClearChannels();
    }
}
