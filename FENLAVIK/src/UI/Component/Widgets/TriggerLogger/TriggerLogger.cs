using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Component.ScrollBar;
using FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel;
using FENLAVIK.UI.Views.Widgets.TriggerLogger;
using FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger
{
    /// <summary>
    /// Logger for Triggers
    /// </summary>
    public partial class TriggerLogger : BasicControl, ITriggerLoggerView
    {

        /// <summary>
        /// Identifiers for channel views, these are in the order that they're displayed
        /// </summary>
        /// <remarks>The channel views are grids that synchronize and zoom their width together, stacked in ascending order</remarks>
        private TriggerLoggerChannelId[] ChannelIds;

        /// <summary>
        /// The row styles associated with the channel view
        /// </summary>
        /// <remarks>This is how we're able to turn channels on and off</remarks>
        private Dictionary<TriggerLoggerChannelId, RowStyle> RowStyles;

        /// <summary>
        /// The channel views, this holds the controls for each channel
        /// </summary>
        private Dictionary<TriggerLoggerChannelId, ITriggerLoggerChannelView> ChannelViews;

        #region View Implementation

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Triggered when the user picks the export selection option in the widget menu
        /// </summary>
        public event EventHandler SaveSelectedToFile;

        /// <summary>
        /// Triggered when the user picks the export option in the widget menu
        /// </summary>
        public event EventHandler SaveToFile;

        /// <summary>
        /// Triggered when the user picks the import option in the widget menu
        /// </summary>
        public event EventHandler LoadFromFile;

        /// <summary>
        /// The scroll bar that controls the timespan displayed in the channels
        /// </summary>
        public IScrollBar ScrollBar { get { return hScrollBar1; } }

        /// <summary>
        /// Triggered when the logging start/stop button is pressed
        /// </summary>
        public event EventHandler ToggleButtonClick;

        /// <summary>
        /// Triggered when then logger's channels are turned on and off
        /// </summary>
        public event EventHandler<Tuple<TriggerLoggerChannelId, bool>> ChannelEnabledStateChanged;

        /// <summary>
        /// The background color of the logger toggle button
        /// </summary>
        public Color ButtonBackColor
        {
            get
            {
                return startStopButton.BackColor;
            }
            set
            {
                // The inequality check skips a marshal to the UI thread when nothing would change;
                // the read itself happens on the calling thread.
                if (startStopButton.BackColor != value)
                {
                    this.InvokeIfRequired(() => startStopButton.BackColor = value);
                }
            }
        }

        /// <summary>
        /// The mouse down color of the logger toggle button
        /// </summary>
        public Color ButtonMouseDownBackColor
        {
            get
            {
                return startStopButton.FlatAppearance.MouseDownBackColor;
            }
            set
            {
                if (startStopButton.FlatAppearance.MouseDownBackColor != value)
                {
                    this.InvokeIfRequired(() => startStopButton.FlatAppearance.MouseDownBackColor = value);
                }
            }
        }

        /// <summary>
        /// The mouse over color of the logger toggle button
        /// </summary>
        public Color ButtonMouseOverBackColor
        {
            get
            {
                return startStopButton.FlatAppearance.MouseOverBackColor;
            }
            set
            {
                if (startStopButton.FlatAppearance.MouseOverBackColor != value)
                {
                    this.InvokeIfRequired(() => startStopButton.FlatAppearance.MouseOverBackColor = value);
                }
            }
        }

        /// <summary>
        /// The border color of the logger toggle button
        /// </summary>
        public Color ButtonBorderColor
        {
            get
            {
                return startStopButton.FlatAppearance.BorderColor;
            }
            set
            {
                if (startStopButton.FlatAppearance.BorderColor != value)
                {
                    this.InvokeIfRequired(() => startStopButton.FlatAppearance.BorderColor = value);
                }
            }
        }

        /// <summary>
        /// the text of the logger toggle button
        /// </summary>
        public string ButtonText
        {
            get
            {
                return startStopButton.Text;
            }
            set
            {
                if (startStopButton.Text != value)
                {
                    this.InvokeIfRequired(() => startStopButton.Text = value);
                }
            }
        }

        /// <summary>
        /// Indicates if the logger toggle button is enabled or not
        /// </summary>
        public bool ButtonEnabled
        {
            get
            {
                return startStopButton.Enabled;
            }
            set
            {
                if (startStopButton.Enabled != value)
                {
                    this.InvokeIfRequired(() => startStopButton.Enabled = value);
                }
            }
        }
        #endregion

        private Dictionary<TriggerLoggerChannelId, CheckBox> CheckBoxes = new Dictionary<TriggerLoggerChannelId, CheckBox>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerLogger"/> class.
        /// </summary>
        public TriggerLogger()
        {
            InitializeComponent();

            // Scaling is applied after InitializeComponent so it acts on the designer sizes; the
            // channel rows added below are not in place yet when it runs.
            PixelLayoutScaling.Apply(this, nameof(TriggerLogger), true);

            // Grab focus on mouse down
            ShouldGrabFocus = true;

            // Initialize channel identifiers
            ChannelIds = new TriggerLoggerChannelId[] {
                TriggerLoggerChannelId.Events,
                TriggerLoggerChannelId.Crank,
                TriggerLoggerChannelId.CamA,
                TriggerLoggerChannelId.CamB,
                TriggerLoggerChannelId.CamC,
                TriggerLoggerChannelId.CamD,
            };

            // Set row count and remove existing row styles
            tableLayoutPanelChannels.RowCount = ChannelIds.Count();
            // The designer leaves two placeholder row styles here; they are cleared so that style
            // index i lines up with the channel added at row i in the loop below.
            tableLayoutPanelChannels.RowStyles.Clear();

            // Create channel views and store row styles
            ChannelViews = new Dictionary<TriggerLoggerChannelId, ITriggerLoggerChannelView>();
            RowStyles = new Dictionary<TriggerLoggerChannelId, RowStyle>();
            // Row index for each channel, following the ChannelIds order, so Events is row 0 and
            // CamD is row 5.
            int i = 0;
            foreach (var id in ChannelIds)
            {
                ITriggerLoggerChannelView channelView;

                // Events are displayed using a different view class
                if (id == TriggerLoggerChannelId.Events)
                {
                    channelView = CreateChannelEvents();
                }
                else
                {
                    channelView = CreateChannelData();
                }

                // Every row starts collapsed at 0 pixels; a channel becomes visible only when
                // SetChecked turns its row on.
                RowStyle rowStyle = new RowStyle(SizeType.Absolute, 0);

                // Store for later
                RowStyles[id] = rowStyle;
                // The same RowStyle instance is kept in RowStyles, so later edits through the
                // dictionary resize the live row without touching the panel again.
                tableLayoutPanelChannels.RowStyles.Add(rowStyle);
                ChannelViews[id] = channelView;

                // Add the channel view to the tablelayoutpanel
                tableLayoutPanelChannels.Controls.Add(channelView as Control, 0, i++);
            }


            // Events has no checkbox, so lookups by Events fail the TryGetValue checks below: its
            // checked state reads as false and its AutoCheck state cannot be changed.
            CheckBoxes[TriggerLoggerChannelId.Crank] = crankCheckBox;
            CheckBoxes[TriggerLoggerChannelId.CamA] = camACheckBox;
            CheckBoxes[TriggerLoggerChannelId.CamB] = camBCheckBox;
            CheckBoxes[TriggerLoggerChannelId.CamC] = camCCheckBox;
            CheckBoxes[TriggerLoggerChannelId.CamD] = camDCheckBox;

            foreach (var checkBox in CheckBoxes)
            {
                // The channel id is stored in Tag so the shared CheckedChanged handler can tell
                // which channel fired.
                checkBox.Value.Tag = checkBox.Key;
            }

            // Widget menu setup
            widgetMenu.HideSaveButton();
            // Load is added along with Save and Save Selected; it does not depend on any recording
            // existing.
            widgetMenu.AddMenuItems(CreateMenuItems());

            // Trigger logger button starts disabled, after initializing
            // the presenter will enable the button
            startStopButton.Enabled = false;

            // Hook into logging button
            startStopButton.Click += new EventHandler(OnToggleButtonClick);
        }

        /// <summary>
        /// Returns a channel view from an id
        /// </summary>
        /// <param name="id">Channel identifier</param>
        /// <returns>The channel view</returns>
        public ITriggerLoggerChannelView GetChannelView(TriggerLoggerChannelId id)
        {
            ITriggerLoggerChannelView res = null;
            // Returns null for an id that has no channel view rather than throwing.
            ChannelViews.TryGetValue(id, out res);
            return res;
        }

        /// <summary>
        /// Generates the widget menu options
        /// </summary>
        /// <returns>The list of menu items</returns>
        protected List<MenuItem> CreateMenuItems()
        {
            List<MenuItem> res = new List<MenuItem>();
            MenuItem menuItem;

            menuItem = new MenuItem(Strings.Save);
            menuItem.Click += new EventHandler(OnSaveClick);
            res.Add(menuItem);

            menuItem = new MenuItem(Strings.SaveSelected);
            menuItem.Click += new EventHandler(OnSaveSelected);
            res.Add(menuItem);

            // Load should be available at startup, therefore is always
            // visible
            menuItem = new MenuItem(Strings.Load);
            menuItem.Click += new EventHandler(OnLoadClick);
            res.Add(menuItem);

            return res;
        }

        private void OnSaveSelected(object sender, EventArgs e)
        {
            this.InvokeSafe(SaveSelectedToFile, this, EventArgs.Empty);
        }

        private void OnSaveClick(object sender, EventArgs e)
        {
            this.InvokeSafe(SaveToFile, this, EventArgs.Empty);
        }

        private void OnLoadClick(object sender, EventArgs e)
        {
            this.InvokeSafe(LoadFromFile, this, EventArgs.Empty);
        }

        private void OnToggleButtonClick(object sender, EventArgs e)
        {
            this.InvokeSafe(ToggleButtonClick, this, e);
        }

        /// <summary>
        /// Initializes the generic channel
        /// </summary>
        /// <returns>The generic channel</returns>
        public TriggerLoggerChannelData CreateChannelData()
        {
            // Stays null if the invoke lambda does not run, and the caller then receives null.
            TriggerLoggerChannelData channelView = null;
            // Invoke with control required, else component won't appear
            // because the control wasn't created on the UI thread
            this.InvokeIfRequired(() => {
                channelView = new TriggerLoggerChannelData()
                {
                    Dock = DockStyle.Fill,
                    BorderStyle = BorderStyle.FixedSingle
                };
            });
            return channelView;
        }

        /// <summary>
        /// Initializes the events channel
        /// </summary>
        /// <returns>The events channel</returns>
        public TriggerLoggerChannelEvents CreateChannelEvents()
        {
            TriggerLoggerChannelEvents channelView = null;
            // Invoke with control required, else component won't appear
            // because the control wasn't created on the UI thread
            this.InvokeIfRequired(() =>
            {
                channelView = new TriggerLoggerChannelEvents()
                {
                    Dock = DockStyle.Fill,
                    BorderStyle = BorderStyle.FixedSingle
                };
            });
            return channelView;
        }

        /// <summary>
        /// Called when checked state is changed, delegates to the presenter
        /// </summary>
        private void OnCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            var checkBox = (CheckBox)sender;
            // The cast works only for checkboxes whose Tag was set in the constructor; any other
            // control wired to this handler throws here.
            var channelId = (TriggerLoggerChannelId)checkBox.Tag;

            // Setting Checked from code, as SetChecked does, also raises this event, so handlers
            // see both user changes and their own updates.
            this.InvokeSafe(ChannelEnabledStateChanged, this, new Tuple<TriggerLoggerChannelId, bool>(channelId, checkBox.Checked));
        }

        /// <summary>
        /// Update the channel view size based on the Checked value
        /// </summary>
        /// <param name="id">Channel identifier</param>
        /// <param name="value">True: The channel view is visible, False: The channel view is invisible</param>
        public void SetChecked(TriggerLoggerChannelId id, bool value)
        {
            this.InvokeIfRequired(() =>
            {
                // A call queued from another thread can run after the control is torn down; the
                // guard skips touching disposed controls.
                if(!IsDisposed && !Disposing)
                {
                    if(CheckBoxes.TryGetValue(id, out CheckBox checkbox))
                    {
                        checkbox.Checked = value;
                    }

                    // Dynamically update the rowstyle when changing the channel views
                    if (!value)
                    {
                        RowStyles[id].SizeType = SizeType.Absolute;
                        // Absolute with height 0 hides the row while keeping its control in the
                        // panel, so it can be shown again without being rebuilt.
                        RowStyles[id].Height = 0;
                    }
                    else
                    {
                        RowStyles[id].SizeType = SizeType.Percent;
                        // Each visible row gets 100 / 6 percent, whatever the number of visible
                        // rows. Percent rows share the space left after absolute rows, so two
                        // visible rows of about 16.7% each split the panel in half.
                        RowStyles[id].Height = 100f / RowStyles.Count;
                    }
                }
            });
        }

        /// <summary>
        /// Get checked state
        /// </summary>
        /// <param name="id">Channel identifier</param>
        /// <returns>True: Checked, False: Uncecked</returns>
        public bool GetChecked(TriggerLoggerChannelId id)
        {
            // Returns false when the control is disposed or the id has no checkbox, the same value
            // as an unchecked box.
            bool res = false;
            this.InvokeIfRequired(() =>
            {
                if(!IsDisposed && !Disposing && CheckBoxes.TryGetValue(id, out CheckBox checkbox))
                {
                    res = checkbox.Checked;
                }        
            });
            return res;
        }

        /// <summary>
        /// With AutoCheck off, a click does not toggle the box; Checked then changes only through
        /// SetChecked.
        /// </summary>
        public void SetAutoCheck(TriggerLoggerChannelId id, bool value)
        {
            this.InvokeIfRequired(() =>
            {
                if (CheckBoxes.TryGetValue(id, out CheckBox checkbox))
                {
                    checkbox.AutoCheck = value;
                }
            });
        }

        /// <summary>
        /// Get Autocheck state
        /// </summary>
        /// <param name="id">Channel identifier</param>
        /// <returns>True: AutoCheck, False: Manual Check</returns>
        public bool GetAutoCheck(TriggerLoggerChannelId id)
        {
            // False is also returned for ids that have no checkbox.
            bool res = false;
            this.InvokeIfRequired(() =>
            {
                if (CheckBoxes.TryGetValue(id, out CheckBox checkbox))
                {
                    res = checkbox.AutoCheck;
                }
            });
            return res;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
