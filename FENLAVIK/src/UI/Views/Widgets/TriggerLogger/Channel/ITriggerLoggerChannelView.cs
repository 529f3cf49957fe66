using FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel;
using FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel.Components.Plot;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel {
    /// <summary>
    /// MVC - Trigger Logger Channel
    /// View
    /// Interface
    /// 
    /// This is given to the controller
    /// </summary>
    public interface ITriggerLoggerChannelView {
        Color ChannelColor { get; set; }
        string ChannelName { get; set; }

        event EventHandler Disposed;

        ISignalView SignalView { get; }

        /// <summary>
        /// Settable, so the view and its controller can be paired after both exist, because each
        /// refers to the other.
        /// </summary>
        ITriggerLoggerChannelController Controller { get; set; }
    }
}
