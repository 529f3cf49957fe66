/*
 * Controls a playback strip for a recorded PC log. The trackbar value is the offset passed to
 * Model.SeekFromTail, with 0 as the position used for live mode. Play starts a thread-pool timer
 * that lowers SeekIndex by one per tick and moves the trackbar, stopping at 0 or when the model
 * goes live. When the model leaves live mode and the warning setting is on, a second timer prompts
 * after a delay to return to live. The constructor also ties the view's menu items to keyboard
 * shortcuts.
 */
using FENLAVIK.Properties;
using FENLAVIK.UI.Controllers.Menus;
using FENLAVIK.UI.Dispatcher;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Model.Main.PlaybackStrip;
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using FENLAVIK.UI.Views.Main.PlaybackStrip;
using FENLAVIK.Util.Log;
using System;
using System.Threading;
using System.Windows.Forms;

namespace FENLAVIK.UI.Controllers.Main.PlaybackStrip
{

    internal class PlaybackStripController
    {
        private static ILogger Logger = LogRepository.Instance["Core"];

        /// <summary>
        /// At 10 ticks per second, PlaybackTimeoutMs works out to 1000 / 10 = 100 ms.
        /// </summary>
        public static readonly int DEFAULT_FREQUENCY = 10;
        public IPlaybackStripView View { get; private set; }
        public IPlaybackStripModel Model { get; private set; }

        /// <summary>
        /// Delay between the model leaving live mode and the "Go to live mode?" prompt.
        /// </summary>
        public int WarningTimeoutMs { get; private set; } = 5000;

        /// <summary>
        /// The last trackbar value the model accepted. Playback ticks count it down, and a rejected
        /// trackbar move snaps back to it.
        /// </summary>
        public int SeekIndex { get; set; }

        public int Frequency { get; private set; }

        public int PlaybackTimeoutMs { get; private set; }

        /// <summary>
        /// Both timers are created with no due time, so they do not fire until Change arms them.
        /// Their callbacks run on thread-pool threads.
        /// </summary>
        protected System.Threading.Timer playbackTimer;
        protected System.Threading.Timer warningTimer;
        /// <summary>
        /// Records whether the playback timer is armed, since the timer cannot report this itself.
        /// </summary>
        protected bool playbackTimerStarted = false;
        /// <summary>
        /// Bounds used to clamp the step buttons. Minimum stays 0, and Maximum is set to 1199 in
        /// the constructor.
        /// </summary>
        private int Maximum;
        private int Minimum;
        /// <summary>
        /// One step equals one playback tick, so at 10 Hz SmallChange moves 0.1 s and LargeChange
        /// moves 1 s.
        /// </summary>
        private int SmallChange = 1;
        private int LargeChange = 10;
        /// <summary>
        /// Switches the Save button between starting and stopping a save.
        /// </summary>
        private bool isSaving = false;
        /// <summary>
        /// Remembers whether playback was running when a trackbar drag began, so releasing the
        /// mouse can resume it.
        /// </summary>
        private bool wasPlaybackTimerStarted;

        public PlaybackStripController(IPlaybackStripView view,  IPlaybackStripModel model)
        {
            Frequency = DEFAULT_FREQUENCY;
            PlaybackTimeoutMs = 1000 / Frequency;
            Model = model;

            View = view;

            // Gives 1200 positions, from 0 to 1199, which take 120 s to play through at 10 ticks
            // per second.
            Maximum = 1199;
            View.SetTrackBarMaximum(Maximum); 
            View.SetTrackBarMinimum(Minimum);

            this.Model.LiveStatusChanged += Model_LiveStatusChanged;
            this.View.Disposed += this.View_Disposed;
            this.View.PauseClick += this.PauseClick;
            this.View.PlayClick += this.PlayClick;
            this.View.LiveClick += this.LiveClick;
            this.View.LeftClick += this.LeftClick;
            this.View.DoubleLeftClick += this.DoubleLeftClick;
            this.View.RightClick += this.RightClick;
            this.View.DoubleRightClick += this.DoubleRightClick;

            this.View.TrackBarValueChanged += this.TrackBarValueChanged;
            this.View.TrackBarMouseUp += this.TrackBarMouseUp;
            this.View.TrackBarMouseDown += this.TrackBarMouseDown;

            this.View.LoadClick += this.LoadClick;
            this.View.SaveClick += this.SaveClick;

            View.SetSaveButtonText(Strings.MainMenuLogViewerSave);

            playbackTimer = new System.Threading.Timer(PlaybackTimerCallback);
            warningTimer = new System.Threading.Timer(WarningTimerCallback);

            // Each controller links one view menu item to the shortcut configured under its id.
            ToolStripMenuItemShortcutController logPCPlaybackLoadController = new ToolStripMenuItemShortcutController(View.LoadFile, Model.ApplicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_LOGGING_PC_PLAYBACK_LOAD);
            ToolStripMenuItemShortcutController logPCPlaybackPlayPauseController = new ToolStripMenuItemShortcutController(View.PlayPause, Model.ApplicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_LOGGING_PC_PLAYBACK_PLAY_PAUSE);
            ToolStripMenuItemShortcutController logPCPlaybackBackward01sController = new ToolStripMenuItemShortcutController(View.Backward01s, Model.ApplicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_LOGGING_PC_PLAYBACK_SMALL_BACKWARD);
            ToolStripMenuItemShortcutController logPCPlaybackBackward1sController = new ToolStripMenuItemShortcutController(View.Backward1s, Model.ApplicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_LOGGING_PC_PLAYBACK_BIG_BACKWARD);
            ToolStripMenuItemShortcutController logPCPlaybackForward01sController = new ToolStripMenuItemShortcutController(View.Forward01s, Model.ApplicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_LOGGING_PC_PLAYBACK_SMALL_FORWARD);
            ToolStripMenuItemShortcutController logPCPlaybackForward1sController = new ToolStripMenuItemShortcutController(View.Forward1s, Model.ApplicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_LOGGING_PC_PLAYBACK_BIG_FORWARD);

        }
        /// <summary>
        /// Runs on a thread-pool thread. It disarms itself first, so one expiry yields one prompt.
        /// A Yes answer repeats LiveClick's view steps and also seeks the model to offset 0.
        /// </summary>
        protected virtual void WarningTimerCallback(object state)
        {
            warningTimer.Change(-1, 0);

            Func<ControlMessageBoxResult<object>> prompt = () => new ControlMessageBoxBuilder<object>()
                .SetText("Go to live mode?")
                .SetTitle("Live Mode")
                .SetIcon(MessageBoxIcon.Question)
                .SetButtons(MessageBoxButtons.YesNo)
                .SetShowCheckBox(true)
                .ShowDialog();
            // Under Mono the prompt is shown on the UI thread: a dialog on a second thread pumps the one X connection beside it.
            var result = Type.GetType("Mono.Runtime") != null ? TaskDispatcherRegistry.INSTANCE.GetLowSpeedDispatcher().ExecuteAction(prompt) : prompt();

            // Ticking the box clears the warning setting, and Model_LiveStatusChanged then stops
            // arming the timer.
            if (result.IsCheckBoxSelected)
            {
                FENLAVIK.Properties.Settings.Default.PCLoggingPlaybackWarning = false;
            }

            if (result.DialogResult == DialogResult.Yes)
            {
                View.Pause();
                View.SetTrackBarValue(0);
                View.Live(true);
                Model.SeekFromTail(0);
                Model.Live();
            }
        }

        /// <summary>
        /// Change resets the due time, so several live-off events within 5 s push the prompt back
        /// rather than queueing more prompts.
        /// </summary>
        private void Model_LiveStatusChanged(object sender, bool liveStatus)
        {
            // We don't want to move the trackbar manually and get this event so we can start the timer only when the 
            // Live mode is disabled by the model
            if (FENLAVIK.Properties.Settings.Default.PCLoggingPlaybackWarning && liveStatus == false)
            {
                warningTimer.Change(WarningTimeoutMs, 0);
            }
           
        }

        private void View_StopClick(object sender, EventArgs e)
        {
            Model.Save(null);
        }

        /// <summary>
        /// The first click asks for a folder and starts saving; a null folder leaves the state
        /// unchanged. The next click stops saving with Save(null) and restores the button text.
        /// </summary>
        private void SaveClick(object sender, EventArgs e)
        {
            if(isSaving)
            {
                Model.Save(null);
                View.SetSaveButtonText(Strings.MainMenuLogViewerSave);
                isSaving = false;
            }
            else
            {
                string folder = View.ChooseFolder();
                if (folder != null)
                {
                    Model.Save(folder);
                    View.SetSaveButtonText(Strings.MainMenuLogViewerStop);
                    isSaving = true;
                }
            }
        }

        /// <summary>
        /// After a successful load, playback is reset to a paused state at offset 0 with the live
        /// indicator off.
        /// </summary>
        private void LoadClick(object sender, EventArgs e)
        {
            string filePath = View.ChooseFile();
            if (Model.Load(filePath))
            {
                StopTimer();
                SeekIndex = 0;
                View.SetTrackBarValue(0);
                Model.Pause();
                View.Pause();
                View.Live(false);
            }
        }

        private void View_Disposed(object sender, EventArgs e)
        {
            this.View.PauseClick -= this.PauseClick;
            this.View.PlayClick -= this.PlayClick;
            this.View.LiveClick -= this.LiveClick;
            this.View.LeftClick -= this.LeftClick;
            this.View.DoubleLeftClick -= this.DoubleLeftClick;
            this.View.RightClick -= this.RightClick;
            this.View.DoubleRightClick -= this.DoubleRightClick;

            this.View.TrackBarValueChanged -= this.TrackBarValueChanged;
            this.View.TrackBarMouseUp -= this.TrackBarMouseUp;
            this.View.TrackBarMouseDown -= this.TrackBarMouseDown;
        }

        /// <summary>
        /// The timer is stopped so playback ticks do not move the trackbar while the user drags it.
        /// </summary>
        private void TrackBarMouseDown(object sender, MouseEventArgs e)
        {
            wasPlaybackTimerStarted = playbackTimerStarted;
            StopTimer();
            View.Pause();
        }

        /// <summary>
        /// Seeks to the final SeekIndex, and restarts playback only if it was running before the
        /// drag.
        /// </summary>
        private void TrackBarMouseUp(object sender, MouseEventArgs e)
        {
            Model.SeekFromTail(SeekIndex);
            if(wasPlaybackTimerStarted)
            {
                StartTimer();
                View.Play();
            }
        }

        /// <summary>
        /// A value the model cannot seek to is replaced on the trackbar by the last accepted
        /// SeekIndex. An accepted value is stored and sought at once. Either way the live indicator
        /// is cleared.
        /// </summary>
        private void TrackBarValueChanged(object sender, int e)
        {
            if (Model.CanSeekFromTail(e) == false)
            {
                View.SetTrackBarValue(SeekIndex);
                View.Live(false);
            }
            else
            {
                SeekIndex = e;
                Model.SeekFromTail(SeekIndex);
                View.Live(false);
            }
        }

        /// <summary>
        /// The right-hand buttons lower the offset toward 0 and clamp at Minimum, so 5 - 10 becomes
        /// 0.
        /// </summary>
        private void DoubleRightClick(object sender, EventArgs e)
        {
            int value = View.GetTrackBarValue();
            value = value - LargeChange;
            if (value < Minimum)
                value = Minimum;
            View.SetTrackBarValue(value);
        }

        private void RightClick(object sender, EventArgs e)
        {
            int value = View.GetTrackBarValue();
            value = value - SmallChange;
            if (value < Minimum)
                value = Minimum;
            View.SetTrackBarValue(value);
        }

        /// <summary>
        /// The left-hand buttons raise the offset and clamp at Maximum, so 1195 + 10 becomes 1199.
        /// </summary>
        private void DoubleLeftClick(object sender, EventArgs e)
        {
            int value = View.GetTrackBarValue();
            value = value + LargeChange;
            if (value > Maximum)
                value = Maximum;
            View.SetTrackBarValue(value);
        }

        private void LeftClick(object sender, EventArgs e)
        {
            int value = View.GetTrackBarValue();
            value = value + SmallChange;
            if (value > Maximum)
                value = Maximum;
            View.SetTrackBarValue(value);
        }

        /// <summary>
        /// Fires every PlaybackTimeoutMs. Starting from a SeekIndex of 3, three ticks bring it to 0
        /// and the fourth stops playback and pauses the view. Live mode in the model also stops it.
        /// </summary>
        protected virtual void PlaybackTimerCallback(object state)
        {
            if (Model.LiveStatus == true)
            {
                StopTimer();
                View.Pause();
                return;
            }
            if (SeekIndex <= 0)
            {
                StopTimer();
                View.Pause();
                return;
            }
            SeekIndex -= 1;
            View.SetTrackBarValue(SeekIndex);
        }

        private void StartTimer()
        {
            // A due time of 0 makes the first tick fire at once, and later ticks follow every
            // PlaybackTimeoutMs.
            playbackTimer.Change(0, PlaybackTimeoutMs);
            playbackTimerStarted = true;
        }

        private void StopTimer()
        {
            playbackTimer.Change(-1, 0);
            playbackTimerStarted = false;
        }
        /// <summary>
        /// Stops playback, moves the trackbar to 0 and hands control to the model's live mode.
        /// </summary>
        private void LiveClick(object sender, EventArgs e)
        {
            StopTimer();
            View.SetTrackBarValue(0);
            View.Pause();
            View.Live(true);
            Model.Live();
        }

        private void PauseClick(object sender, EventArgs e)
        {
            StopTimer();
            Model.Pause();
            View.Live(false);
        }

        /// <summary>
        /// The timer is armed before Model.Play is called, so ticks can begin while the model and
        /// view are still switching to play.
        /// </summary>
        private void PlayClick(object sender, EventArgs e)
        {
            StartTimer();
            Model.Play();
            View.Play();
            View.Live(false);
        }
    }
}
