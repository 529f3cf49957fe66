/*
 * Wraps a Slider, a Live button and a drop-down menu into one playback strip, and turns their
 * clicks and trackbar activity into its own public events for whatever listens through
 * IPlaybackStripView. Each menu entry forwards to the matching slider-button handler, so a menu
 * click and a button click raise the same event. Play/pause state lives in playing and changes
 * only in playButton_Click. Play and Pause reach it through PerformClick, so a call from code also
 * swaps the icon and raises PlayClick or PauseClick. Setters, Live and the file dialogs run their
 * UI work through InvokeIfRequired.
 */
using System;
using System.IO;
using System.Windows.Forms;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Views.Main.PlaybackStrip;

namespace FENLAVIK.UI.Component.Main.PlaybackStrip
{
    public partial class PlaybackControl : UserControl, IPlaybackStripView
    {
        /// <summary>
        /// True while the play button shows PauseImage; it starts false, matching the PlayImage
        /// that Slider assigns in its constructor.
        /// </summary>
        private bool playing;

        public PlaybackControl()
        {
            // Must run first, since slider, liveButton and the menu items are created there and
            // every line below uses them.
            InitializeComponent();
            // Apply window-size proportional scaling so this control looks the same at any app size.
            PixelLayoutScaling.Apply(this, "PlaybackControl", true);
            // Starts the strip in the Live state.
            liveButtonGray();

            #region Add events to sub elements

            // Handlers go on the inner TrackBar and buttons, not on Slider itself, because those
            // controls raise the events this class relays.
            slider.trackBar.ValueChanged += new EventHandler(trackBar_ValueChanged);
            slider.trackBar.MouseDown += new MouseEventHandler(trackBar_MouseDown);
            slider.trackBar.MouseUp += new MouseEventHandler(trackBar_MouseUp);
            slider.trackBar.Scroll += new EventHandler(trackBar_Scroll);
            slider.trackBar.GotFocus += new EventHandler(trackBar_GotFocus);
            slider.trackBar.LostFocus += new EventHandler(trackBar_LostFocus);

            slider.doubleLeftButton.Click += new EventHandler(doubleLeftButton_Click);
            slider.leftButton.Click += new EventHandler(leftButton_Click);
            slider.playButton.Click += new EventHandler(playButton_Click);
            slider.rightButton.Click += new EventHandler(rightButton_Click);
            slider.doubleRightButton.Click += new EventHandler(doubleRightButton_Click);

            this.liveButton.Click += new EventHandler(liveButton_Click);

            #endregion

            #region Family theme colours

            BackColor = Theme.ApplicationBackColour;
            ForeColor = Theme.TextPrimary;
            slider.BackColor = Theme.PlaybackBackColor;
            slider.label.ForeColor = Theme.TextPrimary;
            slider.label.BackColor = Theme.PlaybackBackColor;
            slider.label.Font = Theme.MonoFont(9f, System.Drawing.FontStyle.Bold);
            ThemeApplicator.ApplyButton(slider.doubleLeftButton, false);
            ThemeApplicator.ApplyButton(slider.leftButton, false);
            ThemeApplicator.ApplyButton(slider.playButton, false);
            ThemeApplicator.ApplyButton(slider.rightButton, false);
            ThemeApplicator.ApplyButton(slider.doubleRightButton, false);
            ThemeApplicator.ApplyButton(liveButton, false);
            // Called again after ApplyButton has run on liveButton, so the Live colours and text
            // are the last values written to it.
            liveButtonGray();

            #endregion

            //menustrip controls:
            backward01sToolStripMenuItem.Click += new EventHandler(backward01sToolStripMenuItem_Click);
            backward1sToolStripMenuItem.Click += new EventHandler(backward1sToolStripMenuItem_Click);
            forward01SToolStripMenuItem.Click += new EventHandler(forward01SToolStripMenuItem_Click);
            forward1sToolStripMenuItem.Click += new EventHandler(forward1sToolStripMenuItem_Click);
            playPauseToolStripMenuItem.Click += new EventHandler(playPauseToolStripMenuItem_Click);
        }
        #region GuiEvents (DONE)
        /// <summary>
        /// Menu entries reuse the slider-button handlers: Play/Pause maps to playButton, Forward 1s
        /// to the double right button, Forward 0.1 s to the right button, and the backward entries
        /// to the left pair.
        /// </summary>
        private void playPauseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            playButton_Click(this, e);
        }

        private void forward1sToolStripMenuItem_Click(object sender, EventArgs e)
        {
            doubleRightButton_Click(this, e);
        }

        private void forward01SToolStripMenuItem_Click(object sender, EventArgs e)
        {
            rightButton_Click(this, e);
        }

        private void backward01sToolStripMenuItem_Click(object sender, EventArgs e)
        {
            leftButton_Click(this, e);
        }

        private void backward1sToolStripMenuItem_Click(object sender, EventArgs e)
        {
            doubleLeftButton_Click(this, e);
        }
        /// <summary>
        /// Focus is shown by swapping the trackbar background between two theme colours.
        /// </summary>
        private void trackBar_LostFocus(object sender, EventArgs e)
        {
            this.slider.trackBar.BackColor = Theme.PlaybackBackColor;
        }

        private void trackBar_GotFocus(object sender, EventArgs e)
        {
            this.slider.trackBar.BackColor = Theme.PlaybackFocusedBackColor;
        }

        /// <summary>
        /// The two live states differ in background colour and text, and the text colour stays the
        /// same.
        /// </summary>
        private void liveButtonGray()
        {
            liveButton.BackColor = Theme.StatusOk;
            liveButton.ForeColor = Theme.TextPrimary;
            liveButton.Text = "Live";
        }
        private void liveButtonRed()
        {
            liveButton.BackColor = Theme.StatusCritical;
            liveButton.ForeColor = Theme.TextPrimary;
            liveButton.Text = "Not Live";
        }

        #endregion

        #region Actions (DONE)

        /// <summary>
        /// The menu items are exposed so a listener can attach its own handlers. Load is also wired
        /// in the designer to raise LoadClick, so both fire on one click.
        /// </summary>
        public ToolStripMenuItem LoadFile => loadToolStripMenuItem;
        public ToolStripMenuItem PlayPause => playPauseToolStripMenuItem;
        public ToolStripMenuItem Forward01s => forward01SToolStripMenuItem;
        public ToolStripMenuItem Forward1s => forward1sToolStripMenuItem;
        public ToolStripMenuItem Backward01s => backward01sToolStripMenuItem;
        public ToolStripMenuItem Backward1s => backward1sToolStripMenuItem;

        #region SetValue
        /// <summary>
        /// Returns raw trackbar units; the label code treats one unit as 100 ms.
        /// </summary>
        public int GetTrackBarValue()
        {
            return this.slider.trackBar.Value;
        }
        /// <summary>
        /// Setting Value raises ValueChanged when the value changes, so a value set from code also
        /// relabels the strip and raises TrackBarValueChanged. TrackBar rejects a value outside
        /// Minimum..Maximum, so set the range first.
        /// </summary>
        public void SetTrackBarValue(int value)
        {
            this.InvokeIfRequired(() => { this.slider.trackBar.Value = value; });
        }
        public void SetTrackBarMaximum(int value)
        {
            this.InvokeIfRequired(() => { this.slider.trackBar.Maximum = value; });
        }
        public void SetTrackBarMinimum(int value)
        {
            this.InvokeIfRequired(() => { this.slider.trackBar.Minimum = value; });
        }

        /// <summary>
        /// Clicks only when playing is true, so calling Pause while already paused does nothing.
        /// The click path clears playing, shows PlayImage and raises PauseClick.
        /// </summary>
        public void Pause()
        {
            //Repent for your sins! Why use such a terrible way to invoke button click?
            this.InvokeIfRequired(() =>
                {
                    if (playing)
                    {
                        slider.playButton.PerformClick();
                    }
                }
            );
        }

        /// <summary>
        /// The mirror of Pause: clicks only when not playing, which sets playing, shows PauseImage
        /// and raises PlayClick.
        /// </summary>
        public void Play()
        {
            this.InvokeIfRequired(() =>
                {
                    if (!playing)
                    {
                        slider.playButton.PerformClick();
                    }
                }
            );

        }

        /// <summary>
        /// Sets the color of the live button to red if not live and to gray if live.
        /// </summary>
        /// <param name="live">
        /// True if the live button should be set to gray.
        /// False if the live button should be set to red.
        /// </param>
        public void Live(bool live)
        {
            this.InvokeIfRequired(() =>
                {
                    if (live)
                    {
                        liveButtonGray();
                    }
                    else
                    {
                        liveButtonRed();
                    }
                }
            );
        }
        #endregion

        #endregion

        #region Events stuff (DONE)
        /// <summary>
        /// Each relay raises its event with this as sender, whether a slider button or a menu entry
        /// was clicked.
        /// </summary>
        private void rightButton_Click(object sender, EventArgs e)
        {
            this.InvokeSafe(RightClick, this, e);
        }
        private void doubleRightButton_Click(object sender, EventArgs e)
        {
            this.InvokeSafe(DoubleRightClick, this, e);
        }

        private void leftButton_Click(object sender, EventArgs e)
        {
            this.InvokeSafe(LeftClick, this, e);
        }

        private void doubleLeftButton_Click(object sender, EventArgs e)
        {
            this.InvokeSafe(DoubleLeftClick, this, e);
        }

        /// <summary>
        /// The flag and icon change before the event is raised. A PauseClick or PlayClick handler
        /// that calls Pause or Play back then finds the new state and does not click again.
        /// </summary>
        private void playButton_Click(object sender, EventArgs e)
        {
            if (playing)
            {
                playing = false;
                slider.playButton.BackgroundImage = slider.PlayImage;
                this.InvokeSafe(PauseClick, this, e);
            }
            else
            {
                playing = true;
                slider.playButton.BackgroundImage = slider.PauseImage;
                this.InvokeSafe(PlayClick, this, e);
            }

        }

        private void liveButton_Click(object sender, EventArgs e)
        {
            this.InvokeSafe(LiveClick, this, e);
        }

        /// <summary>
        /// Overrides the default valueChanged event handler, to be propagated further with point-of-time value embedded.
        /// </summary>
        private void trackBar_ValueChanged(Object sender, EventArgs e)
        {
            this.InvokeIfRequired(() =>
            {
                // One trackbar unit is 100 ms; for example, value 25 gives 2500 ms, shown as
                // "-00:02:500". Hours are not in the format, so 36000 units (one hour) shows
                // "-00:00:000".
                TimeSpan ts = TimeSpan.FromMilliseconds(slider.trackBar.Value * 100);
                slider.label.Text = "-" + ts.ToString(@"mm\:ss\:fff");
            });
            
            
            // Raised outside the InvokeIfRequired block and carries the raw unit value, not
            // milliseconds.
            this.InvokeSafe(TrackBarValueChanged, this, slider.trackBar.Value);

        }

        private void trackBar_Scroll(object sender, EventArgs e)
        {
            this.InvokeSafe(TrackBarScroll, this, e);
        }

        private void trackBar_MouseUp(object sender, MouseEventArgs e)
        {
            this.InvokeSafe(TrackBarMouseUp, this, e);
        }

        private void trackBar_MouseDown(object sender, MouseEventArgs e)
        {
            this.InvokeSafe(TrackBarMouseDown, this, e);
        }

        private void loadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.InvokeSafe(LoadClick, this, e);
        }
        
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.InvokeSafe(SaveClick, this, e);
        }

        #region Custom Events
        /// <summary>
        /// TrackBarValueChanged passes the trackbar value as its argument; the other events pass on
        /// the original EventArgs or MouseEventArgs.
        /// </summary>
        public event EventHandler<int> TrackBarValueChanged;
        public event EventHandler TrackBarScroll;
        public event MouseEventHandler TrackBarMouseDown;
        public event MouseEventHandler TrackBarMouseUp;
        public event EventHandler PlayClick;
        public event EventHandler PauseClick;
        public event EventHandler LiveClick;
        public event EventHandler LeftClick;
        public event EventHandler DoubleLeftClick;
        public event EventHandler RightClick;
        public event EventHandler DoubleRightClick;
        public event EventHandler SaveClick;
        public event EventHandler LoadClick;

        /// <summary>
        /// Returns the chosen path only when the dialog ends with OK, the path is not blank and the
        /// directory exists; otherwise it returns null. The dialog is disposed before returning.
        /// </summary>
        public string ChooseFolder()
        {
            return this.InvokeIfRequired(() =>
                {
                    using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
                    {
                        return folderBrowserDialog.ShowDialog() == DialogResult.OK &&
                            !string.IsNullOrWhiteSpace(folderBrowserDialog.SelectedPath) &&
                            Directory.Exists(folderBrowserDialog.SelectedPath) ?
                            folderBrowserDialog.SelectedPath :
                            null;
                    }
                }
            );
        }

        /// <summary>
        /// Works like ChooseFolder, but offers only .csv files and requires the selected file to
        /// exist, returning null otherwise.
        /// </summary>
        public string ChooseFile()
        {
            return this.InvokeIfRequired(() =>
                {
                    using (OpenFileDialog openFileDialog = new OpenFileDialog { Filter = "csv files (*.csv)|*.csv" })
                    {
                        return openFileDialog.ShowDialog() == DialogResult.OK &&
                            !string.IsNullOrWhiteSpace(openFileDialog.FileName) &&
                            File.Exists(openFileDialog.FileName) ?
                            openFileDialog.FileName :
                            null;
                    }
                }
            );
        }

        public void SetSaveButtonText(string text)
        {
        }

        #endregion

        #endregion
    }
}
