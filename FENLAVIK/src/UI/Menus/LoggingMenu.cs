using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Controllers.Logging.OnBoard;
using FENLAVIK.UI.Controllers.Logging.Pc;
using FENLAVIK.UI.Controllers.Menus;
using FENLAVIK.UI.Forms.Logging.OnBoard;
using FENLAVIK.UI.Forms.Logging.Pc;
using FENLAVIK.UI.Forms.Tools.DateTime;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using FENLAVIK.UI.Views.Logging.Pc;
using FENLAVIK.UI.Views.Main.PlaybackStrip;
using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Menus
{
    /// <summary>
    /// Logging menu: PC logging (it is the PcLoggingController's view), playback of a PC log,
    /// on-board logging and the ECU clock. The playback items click the playback strip's own
    /// items, so the strip's controller does the work.
    /// </summary>
    public class LoggingMenu : FENLAVIKMenu, IPcLoggingView
    {
        /// <summary>
        /// Kept so a second click can bring the open window forward instead of opening another.
        /// </summary>
        private OnBoardDataLoggingForm onBoardDataLoggingForm;

        private MenuItem PcLoggingEnable { get; set; }
        private MenuItem PcLoggingConfigure { get; set; }
        private MenuItem PcLoggingMarker { get; set; }
        private MenuItem OnBoardLogging { get; set; }
        private MenuItem SetEcuTime { get; set; }

        /// <summary>
        /// The view's Disposed is the menu item's own Disposed, so listeners learn when the menu
        /// item goes away.
        /// </summary>
        public event EventHandler Disposed
        {
            add { MenuItem.Disposed += value; }
            remove { MenuItem.Disposed -= value; }
        }

        /// <summary>
        /// Raised by the menu items with this view as sender; the PcLoggingController created in
        /// the constructor listens to them.
        /// </summary>
        public event EventHandler ToggleLogging;
        public event EventHandler ConfigureLogging;
        public event EventHandler MarkLogging;

        public LoggingMenu(IApplicationModel applicationModel, Form parentForm) : base(applicationModel, parentForm, Strings.MainMenuLogging)
        {
            PcLoggingEnable = new MenuItem(Strings.MainMenuStartPcLogging, (sender, e) => ToggleLogging?.Invoke(this, e));
            new MenuItemShortcutController(PcLoggingEnable, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_LOGGING_PC_ENABLE);

            PcLoggingConfigure = new MenuItem(Strings.MainMenuPcLoggingConfigure, (sender, e) => ConfigureLogging?.Invoke(this, e));
            new MenuItemShortcutController(PcLoggingConfigure, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_LOGGING_PC_CONFIGURE);

            PcLoggingMarker = new MenuItem(Strings.MainMenuPcLoggingMarker, (sender, e) => MarkLogging?.Invoke(this, e));
            new MenuItemShortcutController(PcLoggingMarker, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_LOGGING_PC_ADD_MARKER);

            OnBoardLogging = new MenuItem(Strings.MainMenuOnboardLogging, OnBoardLoggingClick);
            new MenuItemShortcutController(OnBoardLogging, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_LOGGING_ONBOARD_CONFIGURE);

            SetEcuTime = new MenuItem(Strings.MainMenuSetEcuTime, SetEcuTimeClick);
            new MenuItemShortcutController(SetEcuTime, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_LOGGING_ONBOARD_SETTIME);

            MenuItem.MenuItems.Add(PcLoggingEnable);
            MenuItem.MenuItems.Add(PcLoggingConfigure);
            MenuItem.MenuItems.Add(PcLoggingMarker);

            // The strip is searched for once, when the menu is built, so a strip added to the form
            // later gets no menu items.
            IPlaybackStripView playbackStrip = FindPlaybackStrip(parentForm);
            if (playbackStrip != null)
            {
                MenuItem.MenuItems.Add("-");
                AddPlaybackItem(Strings.MainMenuPlaybackLoad, playbackStrip.LoadFile, KeyboardShortcutsIds.MENU_LOGGING_PC_PLAYBACK_LOAD);
                AddPlaybackItem(Strings.MainMenuPlayPause, playbackStrip.PlayPause, KeyboardShortcutsIds.MENU_LOGGING_PC_PLAYBACK_PLAY_PAUSE);
                // The strip's own item text is reused, so the menu labels always match the strip.
                AddPlaybackItem(playbackStrip.Forward01s.Text, playbackStrip.Forward01s, KeyboardShortcutsIds.MENU_LOGGING_PC_PLAYBACK_SMALL_FORWARD);
                AddPlaybackItem(playbackStrip.Forward1s.Text, playbackStrip.Forward1s, KeyboardShortcutsIds.MENU_LOGGING_PC_PLAYBACK_BIG_FORWARD);
                AddPlaybackItem(playbackStrip.Backward01s.Text, playbackStrip.Backward01s, KeyboardShortcutsIds.MENU_LOGGING_PC_PLAYBACK_SMALL_BACKWARD);
                AddPlaybackItem(playbackStrip.Backward1s.Text, playbackStrip.Backward1s, KeyboardShortcutsIds.MENU_LOGGING_PC_PLAYBACK_BIG_BACKWARD);
            }

            MenuItem.MenuItems.Add("-");
            MenuItem.MenuItems.Add(OnBoardLogging);
            MenuItem.MenuItems.Add(SetEcuTime);

            // Created last, so every item the controller may touch already exists.
            new PcLoggingController(this, applicationModel.PcLoggingModel);
        }

        private void AddPlaybackItem(string text, ToolStripMenuItem stripItem, string shortcutId)
        {
            // The menu item only clicks the strip item, so the strip's controller decides what
            // happens.
            MenuItem item = new MenuItem(text, (sender, e) => stripItem.PerformClick());
            new MenuItemShortcutController(item, ApplicationModel.SettingsModel.KeyboardShortcutsModel, shortcutId);
            MenuItem.MenuItems.Add(item);
        }

        /// <summary>
        /// Depth-first search over the control tree; the first match wins, and a null parent or no
        /// match gives null.
        /// </summary>
        private static IPlaybackStripView FindPlaybackStrip(Control parent)
        {
            if (parent == null) return null;
            foreach (Control child in parent.Controls)
            {
                // A child is checked itself before any of its descendants.
                IPlaybackStripView view = child as IPlaybackStripView ?? FindPlaybackStrip(child);
                if (view != null) return view;
            }
            return null;
        }

        public void SetToggleLoggingButtonText(string text)
        {
            // The logging model reports its status from other threads.
            ParentForm.InvokeIfRequired(() => PcLoggingEnable.Text = text);
        }

        /// <summary>
        /// Opens the configuration window; the controller fills it and listens to its changes.
        /// </summary>
        public IPcLoggingConfigView CreateConfigurationView()
        {
            LoggingConfigForm form = new LoggingConfigForm();
            // Shown non-modal and returned at once; the window stays open after this method
            // returns.
            form.Show(ParentForm);
            return form;
        }

        /// <summary>
        /// One on-board logging window at a time; another click brings it to the front.
        /// </summary>
        private void OnBoardLoggingClick(object sender, EventArgs e)
        {
            // The field is never cleared, so a window that was closed, and so disposed, counts as
            // absent.
            if (onBoardDataLoggingForm != null && !onBoardDataLoggingForm.IsDisposed)
            {
                onBoardDataLoggingForm.Focus();
                return;
            }

            // Checked only when a new window is opened, never when an open one is brought forward.
            var operationResult = ApplicationModel.CanPerformOperation(AppOperation.OnboardDatalogging);
            if (!operationResult.IsSuccessful)
            {
                MessageBoxDialog.ShowError(operationResult.Message, Strings.Error);
                return;
            }

            onBoardDataLoggingForm = new OnBoardDataLoggingForm();
            // The controller is attached before the window is shown.
            new DataLoggingController(onBoardDataLoggingForm, ApplicationModel.DataLoggingModel);
            onBoardDataLoggingForm.Show(ParentForm);
        }

        /// <summary>
        /// The ECU clock is part of on-board logging, so it needs the same connection.
        /// </summary>
        private void SetEcuTimeClick(object sender, EventArgs e)
        {
            var operationResult = ApplicationModel.CanPerformOperation(AppOperation.OnboardDatalogging);
            if (!operationResult.IsSuccessful)
            {
                MessageBoxDialog.ShowError(operationResult.Message, Strings.Error);
                return;
            }

            // Modal; the form is disposed as soon as it closes.
            using (DateAndTimeForm form = new DateAndTimeForm(ApplicationModel))
            {
                form.ShowDialog(ParentForm);
            }
        }
    }
}
