using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.UI.Component.ScrollBar;
using FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel;
using System;
using System.Drawing;

namespace FENLAVIK.UI.Views.Widgets.TriggerLogger {
    public interface ITriggerLoggerView : IBasicControl {
        // occurs when toggle mode button is clicked
        event EventHandler ToggleButtonClick;

        // occurs when save selected channels to file button is clicked
        event EventHandler SaveSelectedToFile;

        // occurs when save all channels to file button is clicked
        event EventHandler SaveToFile;
        event EventHandler LoadFromFile;

        // occurs when channel checkbox checked state is changed
        event EventHandler<Tuple<TriggerLoggerChannelId, bool>> ChannelEnabledStateChanged;

        /// <summary>
        /// Checked and AutoCheck are addressed per channel id. AutoCheck follows the Windows Forms
        /// checkbox property of that name.
        /// </summary>
        void SetChecked(TriggerLoggerChannelId id, bool value);
        bool GetChecked(TriggerLoggerChannelId id);
        void SetAutoCheck(TriggerLoggerChannelId id, bool value);
        bool GetAutoCheck(TriggerLoggerChannelId id);

        // defines start button background color
        Color ButtonBackColor { get; set; }

        // defines start button background color when mouse is down
        Color ButtonMouseDownBackColor { get; set; }

        // defines start button background color when mouse is over
        Color ButtonMouseOverBackColor { get; set; }

        // defines start button border color
        Color ButtonBorderColor { get; set; }

        // defines start button text
        string ButtonText { get; set; }

        // defines whether start button is enabled (clickable) or not
        bool ButtonEnabled { get; set; }

        IScrollBar ScrollBar { get; }

        /// <summary>
        /// Gives the channel view for an id, which is how its controller and signal plot are
        /// reached.
        /// </summary>
        ITriggerLoggerChannelView GetChannelView(TriggerLoggerChannelId id);
    }
}
