using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.ProcessCommunication;
using FENLAVIK.Properties;
using FENLAVIK.UI.Component.Main;
using FENLAVIK.UI.Component.Main.StatusStrip;
using FENLAVIK.UI.Component.Main.PlaybackStrip;
using FENLAVIK.UI.Component.Main.LiveDash;
using FENLAVIK.UI.Component.TreeView;
using FENLAVIK.UI.Component.Wizards;
using FENLAVIK.UI.Controllers;
using FENLAVIK.UI.Controllers.Main.StatusStrip;
using FENLAVIK.UI.Controllers.Main.PlaybackStrip;
using FENLAVIK.UI.Controllers.TreeView;
using FENLAVIK.UI.Dispatcher;
using FENLAVIK.UI.Forms.Help.Resources;
using FENLAVIK.UI.Forms.Help.Update;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Forms.Tools;
using FENLAVIK.UI.Menus;
using FENLAVIK.UI.Model;
using FENLAVIK.UI.Model.Layout;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Main.StatusStrip;
using FENLAVIK.UI.Model.Main.LiveDash;
using FENLAVIK.UI.Views.Help.Resources;
using FENLAVIK.UI.Controllers.Faults;
using FENLAVIK.UI.Views.Faults;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Views.Main;
using FENLAVIK.UI.Views.Main.PortScan;
using FENLAVIK.UI.Views.Wizards.Calibration;
using FENLAVIK.UI.Component.Main.PortScan;
using FENLAVIK.Util.Log;
using FENLAVIK.Xml.Model.Layout.V2;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace FENLAVIK.UI
{
    public partial class MainForm : Form, IApplicationView
    {
        /// <summary>
        /// Backing field for AutoHideLeftPanel. The mouse handlers read it to decide whether to
        /// collapse or restore the tree, and DataTree_SizeChanged reads it to decide whether to
        /// save the width.
        /// </summary>
        private bool autoHide = false;
        /// <summary>
        /// Tab strip item that was clicked last and is shown checked; it stays null until the first
        /// click. SelectNextTab and SelectPreviousTab find their starting position from it, and the
        /// faults tab's visibility handler compares against it.
        /// </summary>
        private ToolStripMenuItem currentItem = null;
        /// <summary>
        /// One downloader window is kept and reused until it is disposed or disposing; the next
        /// request then creates a new one.
        /// </summary>
        private DEFDownloaderForm defDownloaderForm = null;
        private static ILogger Logger = LogRepository.Instance["UI"];
        /// <summary>
        /// Splitter distance in pixels while the tree is collapsed. The 20-pixel strip stays under
        /// the pointer's reach, so moving onto it raises MouseEnter and restores the saved width.
        /// </summary>
        private int HiddenTreeWidth = 20;

        /// <summary>
        /// Each explicit interface event forwards add and remove to the form's own event, so code
        /// holding only the interface subscribes to the real form events.
        /// </summary>
        event EventHandler IApplicationView.Closed { add { this.Closed += value; } remove { this.Closed -= value; } }
        event System.ComponentModel.CancelEventHandler IApplicationView.Closing { add { this.Closing += value; } remove { this.Closing -= value; } }
        event KeyEventHandler FENLAVIK.UI.Views.Generic.IKeyEventView.KeyDown { add { this.KeyDown += value; } remove { this.KeyDown -= value; } }
        event KeyEventHandler FENLAVIK.UI.Views.Generic.IKeyEventView.KeyUp { add { this.KeyUp += value; } remove { this.KeyUp -= value; } }
        event EventHandler FENLAVIK.UI.Views.Generic.IBasicView.Load { add { this.Load += value; } remove { this.Load -= value; } }

        /// <summary>
        /// Setting this moves the splitter at once: true collapses the tree to HiddenTreeWidth,
        /// false restores the saved width. Setting the current value again does nothing.
        /// </summary>
        public bool AutoHideLeftPanel
        {
            get
            {
                return autoHide;
            }
            set
            {
                if (value != autoHide)
                {
                    this.autoHide = value;
                    // The same body runs either through Invoke, which waits for the UI thread, or
                    // directly when already on it. SizeChanged is detached around the splitter
                    // move so this programmatic change does not cause DataTree_SizeChanged to
                    // write settings.
                    if (this.InvokeRequired) this.Invoke(new MethodInvoker(() =>
                    {
                        this.dataTree.SizeChanged -= DataTree_SizeChanged;
                        if (this.autoHide)
                        {
                            this.splitContainer.SplitterDistance = this.HiddenTreeWidth;
                        }
                        else
                        {
                            // The constructor makes this stored value positive, either by loading
                            // a saved width or by copying the designer default, so the restore
                            // never sets a distance of zero.
                            this.splitContainer.SplitterDistance = FENLAVIK.Properties.Settings.Default.AutohideLeftPanelSplitterDistance;
                        }
                        this.dataTree.SizeChanged += DataTree_SizeChanged;
                    }));
                    else
                    {
                        this.dataTree.SizeChanged -= DataTree_SizeChanged;
                        if (this.autoHide)
                        {
                            this.splitContainer.SplitterDistance = this.HiddenTreeWidth;
                        }
                        else
                        {
                            this.splitContainer.SplitterDistance = FENLAVIK.Properties.Settings.Default.AutohideLeftPanelSplitterDistance;
                        }
                        this.dataTree.SizeChanged += DataTree_SizeChanged;
                    }
                }
            }
        }

        /// <summary>
        /// High-speed dispatcher taken from the registry after the registry is initialised; it is
        /// disposed in MainForm_Disposed.
        /// </summary>
        public TaskDispatcher UITaskDispatcher { get; private set; }
        public IMessageBoxDialog DialogBuilder { get; private set; }

        private ApplicationController ApplicationController { get; set; }
        private DataModelTreeViewController TreeViewController { get; set; }
        private MEStatusStripController MEStatusStripController { get; set; }
        private WarningNotificationModel WarningNotificationModel { get; set; }
        private WarningNotificationCenter WarningNotificationCenter { get; set; }
        private PlaybackStripController PlaybackStripController { get; set; }
        private LiveDashPanelModel LiveDashPanelModel { get; set; }
        private FaultsTab FaultsTab { get; set; }
        private FaultsController FaultsController { get; set; }
        private FaultActiveCodesController FaultActiveCodesController { get; set; }

        public MainForm(ProcessCommunicationChannel processCommunicationChannel, String filename)
        {
            // Must run before any dispatcher is requested. The dispatchers then post work to the
            // synchronisation context of the thread that builds this form.
            TaskDispatcherRegistry.INSTANCE.Init(SynchronizationContext.Current);
            this.UITaskDispatcher = TaskDispatcherRegistry.INSTANCE.GetHighSpeedDispatcher();
            InitializeComponent();
            this.tabMenuStrip.MinimumSize = new Size(0, 30); // Mono's ToolStrip does not grow a flow layout to fit its items
            // Scaling runs after InitializeComponent so it acts on the designer's controls; the
            // saved splitter distance is applied after it.
            PixelLayoutScaling.Apply(this, "MainForm", true);
            // A stored value of zero or less means no saved width, so the designer default of 220
            // stays and is the width to restore.
            if (FENLAVIK.Properties.Settings.Default.AutohideLeftPanelSplitterDistance > 0)
            {
                this.splitContainer.SplitterDistance = FENLAVIK.Properties.Settings.Default.AutohideLeftPanelSplitterDistance;
            }
            else
            {
                // This only updates the in-memory setting. The value reaches disk on the next
                // Save, such as the one in DataTree_SizeChanged or SetLiveDashPanelVisible.
                FENLAVIK.Properties.Settings.Default.AutohideLeftPanelSplitterDistance = this.splitContainer.SplitterDistance;
            }
            String fileText = String.Empty;

            // fileText is always empty at this point, so the title is the fixed prefix followed
            // directly by the executing assembly's four-part version.
            this.Text = "Motorsport Electronics Integrated Tuning Environment | " + fileText + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // Created after UITaskDispatcher because the message box builder is given that
            // dispatcher.
            this.DialogBuilder = new MessageBoxDialog(this.UITaskDispatcher);
            ThemeApplicator.ApplyShell(this, this.tabMenuStrip, this.splitContainer, this.mainPanel, this.meStatusStrip);
            // This handler keeps currentItem and the checked mark in step with the tab the user
            // picks.
            this.tabMenuStrip.ItemClicked += TabMenuStrip_ItemClicked;

            //Create the application controller
            this.ApplicationController = new ApplicationController(processCommunicationChannel, filename, this, new ApplicationModel());

            //Init TreeView
            this.TreeViewController = new DataModelTreeViewController(this.dataTree, this.ApplicationController.ApplicationModel.DataModelTreeViewModel);

            //Init notification engines, then the UI center, then wire the status strip.
            this.WarningNotificationModel = new WarningNotificationModel();
            // Must exist before InstallLiveDashPanel, which binds the panel to this model.
            this.LiveDashPanelModel = new LiveDashPanelModel(this.ApplicationController.ApplicationModel);
            InstallLiveDashPanel();
            // The warning center, the status strip controller, the faults active-codes controller
            // and the menu all receive this one WarningNotificationModel instance, so they share a
            // single set of warnings.
            InstallWarningNotificationCenter();
            this.MEStatusStripController = new MEStatusStripController(this.meStatusStrip, new MEStatusStripModel(this.ApplicationController.ApplicationModel), this.WarningNotificationModel);
            this.PlaybackStripController = new PlaybackStripController(this.playbackControl, this.ApplicationController.ApplicationModel.PlaybackStripModel);

            //Init the Faults window.
            InstallFaultsTab();

            //Install Custom Tab Menu
            this.Menu = new FENLAVIKMainMenu(this.ApplicationController.ApplicationModel, this, this.WarningNotificationModel);

            // Handlers are attached to the tree and to every child control present now; controls
            // added to the tree later do not receive them.
            this.AddMouseListeners(this.dataTree);
            this.Load += MainForm_Load;
            this.Disposed += MainForm_Disposed;
        }

        /// <summary>
        /// Saves the visibility to settings immediately and recomputes the bottom panel's height.
        /// Nothing happens if the panel does not exist.
        /// </summary>
        public void SetLiveDashPanelVisible(bool visible)
        {
            if (this.liveDashPanel == null) return;
            this.liveDashPanel.Visible = visible;
            FENLAVIK.Properties.Settings.Default.LiveDashPanelVisible = visible;
            FENLAVIK.Properties.Settings.Default.Save();
            UpdateBottomPanelLayout();
        }

        private void InstallLiveDashPanel()
        {
            // Collapsed and Visible are restored from settings before the size and visibility
            // handlers are attached, so one explicit layout pass follows at the end.
            this.liveDashPanel.Bind(this.LiveDashPanelModel);
            this.liveDashPanel.Collapsed = FENLAVIK.Properties.Settings.Default.LiveDashPanelCollapsed;
            this.liveDashPanel.Visible = FENLAVIK.Properties.Settings.Default.LiveDashPanelVisible;
            this.liveDashPanel.SizeChanged += LiveDashPanel_SizeChanged;
            this.liveDashPanel.VisibleChanged += LiveDashPanel_VisibleChanged;
            UpdateBottomPanelLayout();
        }

        private void LiveDashPanel_SizeChanged(object sender, EventArgs e)
        {
            UpdateBottomPanelLayout();
        }

        private void LiveDashPanel_VisibleChanged(object sender, EventArgs e)
        {
            UpdateBottomPanelLayout();
        }

        /// <summary>
        /// The bottom panel's height is the playback strip's height plus the live dash's height
        /// when the dash is visible. With the designer sizes this is 48 + 118 = 166, or 48 with the
        /// dash hidden. Docking is set again on each call so the dash stays on top and the playback
        /// strip stays at the bottom.
        /// </summary>
        private void UpdateBottomPanelLayout()
        {
            if (bottomPanel == null || liveDashPanel == null || playbackControl == null) return;
            liveDashPanel.Dock = DockStyle.Top;
            playbackControl.Dock = DockStyle.Bottom;
            bottomPanel.Height = playbackControl.Height + (liveDashPanel.Visible ? liveDashPanel.Height : 0);
            // During InstallLiveDashPanel the warning center does not exist yet, so this call
            // returns early there. InstallWarningNotificationCenter positions the center later.
            PositionWarningNotificationCenter();
        }

        /// <summary>
        /// The center floats over the content panel's top-right corner, above the split container.
        /// Its anchor and the Resize handler keep it in that corner when the window size changes.
        /// </summary>
        private void InstallWarningNotificationCenter()
        {
            this.WarningNotificationCenter = new WarningNotificationCenter(this.WarningNotificationModel);
            this.WarningNotificationCenter.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.toolStripContainer.ContentPanel.Controls.Add(this.WarningNotificationCenter);
            this.toolStripContainer.ContentPanel.Resize += ContentPanel_Resize;
            PositionWarningNotificationCenter();
            this.WarningNotificationCenter.BringToFront();
        }

        private void ContentPanel_Resize(object sender, EventArgs e)
        {
            PositionWarningNotificationCenter();
        }

        private void PositionWarningNotificationCenter()
        {
            if (this.WarningNotificationCenter == null) return;
            // Worked example with the designer's 2568 by 1352 content panel, a visible 166-high
            // bottom panel and a 300-wide center: left = 2568 - 300 - 8 = 2260, and the maximum
            // height = 1352 - 166 - 16 = 1170. Left never goes below 8, and the height never goes
            // below 160.
            int inset = 8;
            int bottomChrome = (this.bottomPanel != null && this.bottomPanel.Visible) ? this.bottomPanel.Height : 0;
            int left = Math.Max(inset, this.toolStripContainer.ContentPanel.Width - this.WarningNotificationCenter.Width - inset);
            this.WarningNotificationCenter.Location = new Point(left, inset);
            this.WarningNotificationCenter.MaxPanelHeight = Math.Max(160, this.toolStripContainer.ContentPanel.Height - bottomChrome - (2 * inset));
            this.WarningNotificationCenter.BringToFront();
        }

        private void InstallFaultsTab()
        {
            this.FaultsTab = new FaultsTab();
            // Reading Handle forces the tab's window handle to be created before its controllers
            // are attached, even though the tab is not yet on screen.
            if (!this.FaultsTab.IsHandleCreated) { var h = this.FaultsTab.Handle; }
            this.FaultsController = new FaultsController(this.FaultsTab, this.ApplicationController.ApplicationModel.FaultLogModel);
            this.FaultActiveCodesController = new FaultActiveCodesController(this.ApplicationController.ApplicationModel.FaultLogModel, this.WarningNotificationModel);
            // Selecting the faults tab removes whatever mainPanel held, including any widgets
            // added through AddWidget, and shows the faults view alone.
            this.FaultsTab.TabSelected += (sender, e) => {
                this.mainPanel.Controls.Clear();
                this.mainPanel.Controls.Add(this.FaultsTab);
            };
            // If the faults tab item is hidden while it is the current tab, the first tab in the
            // strip is selected instead. With an empty strip nothing is selected.
            this.FaultsTab.TabToolStripItem.VisibleChanged += (sender, e) => {
                if (!this.FaultsTab.TabToolStripItem.Visible &&
                    object.ReferenceEquals(this.currentItem, this.FaultsTab.TabToolStripItem))
                {
                    if (this.tabMenuStrip.Items.Count > 0)
                        ClickTab(this.tabMenuStrip.Items[0]);
                }
            };
        }

        public void ApplyWarningCenterPreferences()
        {
            this.WarningNotificationCenter?.ApplyPreferences();
        }

        /// <summary>
        /// Only ToolStripMenuItem clicks are tracked; other item types leave currentItem unchanged.
        /// The previous item is unchecked before the new one is checked, so at most one tab shows
        /// as checked.
        /// </summary>
        private void TabMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripMenuItem clickedItem = e.ClickedItem as ToolStripMenuItem;
            if (clickedItem != null)
            {
                if (this.currentItem != null) this.currentItem.Checked = false;
                this.currentItem = clickedItem;
                if (this.currentItem != null) this.currentItem.Checked = true;
                // Mono leaves the focus on the tab just taken out of the panel, losing keys.
                if (Type.GetType("Mono.Runtime") != null) this.mainPanel.Focus();
            }
        }

        /// <summary>
        /// Walks the control tree recursively, so the tree's nested children also report enter and
        /// leave.
        /// </summary>
        private void AddMouseListeners(Control control)
        {
            control.MouseEnter += DataTree_MouseEnter;
            control.MouseLeave += DataTree_MouseLeave;
            foreach (Control child in control.Controls)
            {
                this.AddMouseListeners(child);
            }
        }

        private void DataTree_MouseLeave(object sender, EventArgs e)
        {
            // Moving onto one of the tree's own controls also raises MouseLeave, so the tree
            // collapses only once the pointer is outside it.
            if (this.autoHide && !this.dataTree.ClientRectangle.Contains(this.dataTree.PointToClient(Control.MousePosition)))
            {
                this.dataTree.SizeChanged -= DataTree_SizeChanged;
                this.splitContainer.SplitterDistance = this.HiddenTreeWidth;
                this.dataTree.SizeChanged += DataTree_SizeChanged;
            }
        }

        private void DataTree_SizeChanged(object sender, EventArgs e)
        {
            // Runs on every size change of the tree, including user splitter drags, and writes the
            // settings to disk each time. With auto-hide on the program collapses and restores the
            // tree, so only a width set with it off is the one to restore.
            if (!this.autoHide)
            {
                FENLAVIK.Properties.Settings.Default.AutohideLeftPanelSplitterDistance = this.splitContainer.SplitterDistance;
                FENLAVIK.Properties.Settings.Default.Save();
            }
        }

        private void DataTree_MouseEnter(object sender, EventArgs e)
        {
            // Restores the saved distance only when auto-hide is on; with it off the tree keeps the
            // width the user gave it.
            this.dataTree.SizeChanged -= DataTree_SizeChanged;
            if (this.autoHide)
            {
                this.splitContainer.SplitterDistance = FENLAVIK.Properties.Settings.Default.AutohideLeftPanelSplitterDistance;
            }
            this.dataTree.SizeChanged += DataTree_SizeChanged;
        }

        /// <summary>
        /// Gives the tool strip container focus on load so that key presses reach the form's
        /// handlers.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            this.toolStripContainer.Focus();
        }

        /// <summary>
        /// Unhooks the live dash handlers and disposes the live dash model first. The UI dispatcher
        /// is disposed last, after nothing in this method needs it.
        /// </summary>
        private void MainForm_Disposed(object sender, EventArgs e)
        {
            if (this.liveDashPanel != null)
            {
                this.liveDashPanel.SizeChanged -= LiveDashPanel_SizeChanged;
                this.liveDashPanel.VisibleChanged -= LiveDashPanel_VisibleChanged;
            }

            if (this.LiveDashPanelModel != null)
            {
                this.LiveDashPanelModel.Dispose();
                this.LiveDashPanelModel = null;
            }

            //Dispose the UI dispatcher
            this.UITaskDispatcher.Dispose();
        }

        /// <summary>
        /// Size of the splitter's right panel, which mainPanel fills, so widgets can be sized to
        /// the visible area.
        /// </summary>
        public Size WidgetDisplayAreaSize()
        {
            return new Size(this.splitContainer.Panel2.Width, this.splitContainer.Panel2.Height);
        }

        /// <summary>
        /// Invoke blocks the caller until the UI thread has applied the change. Child index 0 puts
        /// the bar in front of the split container. The location puts the bar's top-left corner,
        /// not its centre, at the panel's midpoint, for example (1284, 676) for a 2568 by 1352
        /// panel. progress must lie between 0 and total, or ProgressBar rejects the value.
        /// </summary>
        public void ShowProgressBar(int progress, int total)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                this.toolStripContainer.ContentPanel.Controls.SetChildIndex(this.progressBar, 0);
                this.progressBar.Location = new Point(this.toolStripContainer.ContentPanel.Size.Width / 2, this.toolStripContainer.ContentPanel.Size.Height / 2);
                this.progressBar.Minimum = 0;
                this.progressBar.Maximum = total;
                this.progressBar.Value = progress;
                this.progressBar.Step = 1;
                this.progressBar.Show();
            }));
        }

        public void HideProgressBar()
        {
            this.Invoke(new MethodInvoker(() =>
            {
                this.progressBar.Hide();
            }));
        }

        /// <summary>
        /// Widgets are added on top of the current tab's content in mainPanel. The next tab
        /// selection clears them together with that content.
        /// </summary>
        public void AddWidgets(Control[] widgets)
        {
            this.mainPanel.Controls.AddRange(widgets);
        }

        public void AddWidget(Control control)
        {
            this.mainPanel.Controls.Add(control);
        }

        public void RemoveWidget(Control control)
        {
            this.mainPanel.Controls.Remove(control);
        }

        /// <summary>
        /// InvokeAsync returns before the strip is rebuilt. Displayed tabs are added in layout
        /// order, the faults tab is appended, and the first item is clicked. For example, tabs A
        /// (shown), B (hidden) and C (shown) give the strip A, C, Faults, with A selected.
        /// </summary>
        public void LoadLayout(WidgetLayout layout)
        {
            this.InvokeAsync(new Action(() =>
            {
                this.tabMenuStrip.Items.Clear();
                foreach (Tab tab in layout.Layout.Tabs)
                {
                    if (tab.Display)
                    {
                        ApplicationTab tabControl = new ApplicationTab();
                        ApplicationTabModel applicationTabModel = new ApplicationTabModel(tab, layout.Layout.Settings);
                        new ApplicationTabController(tabControl, applicationTabModel, this.ApplicationController.ApplicationModel);
                        // Each tab's handler captures its own tabControl, so selecting a tab shows
                        // exactly that tab's control in mainPanel.
                        tabControl.TabSelected += (sender, e) =>
                        {
                            this.mainPanel.Controls.Clear();
                            this.mainPanel.Controls.Add(tabControl);
                        };
                        tabControl.TabToolStripItem.Text = tab.Name;
                        this.tabMenuStrip.Items.Add(tabControl.TabToolStripItem);
                    }
                }

                //Install post-user-tabs menu items.
                if (this.FaultsTab != null)
                {
                    this.tabMenuStrip.Items.Add(this.FaultsTab.TabToolStripItem);
                }

                if (this.tabMenuStrip.Items.Count > 0)
                {
                    ClickTab(this.tabMenuStrip.Items[0]);
                }
            }));
        }


        /// <summary>
        /// The current position is found by reference to currentItem. Nothing happens when
        /// currentItem is not in the strip (index -1) or is the last item, so selection does not
        /// wrap. For example, with 3 items and the current item at index 2, nothing changes.
        /// </summary>
        public void SelectNextTab()
        {
            this.InvokeIfRequired(new Action(() =>
            {
                if (this.tabMenuStrip.Items.Count > 0)
                {
                    int index = -1;
                    for (int i = 0; i < this.tabMenuStrip.Items.Count; i++)
                    {
                        if (object.ReferenceEquals(this.tabMenuStrip.Items[i], this.currentItem)) { index = i; break; }
                    }
                    if (index >= 0 && (index + 1) < this.tabMenuStrip.Items.Count)
                    {
                        ClickTab(this.tabMenuStrip.Items[index + 1]);
                    }
                }
            }));
        }

        /// <summary>
        /// With the current item at index 0, or not found (-1), index - 1 is negative and nothing
        /// is selected; there is no wrap to the end.
        /// </summary>
        public void SelectPreviousTab()
        {
            this.InvokeIfRequired(new Action(() =>
            {
                if (this.tabMenuStrip.Items.Count > 0)
                {
                    int index = -1;
                    for (int i = 0; i < this.tabMenuStrip.Items.Count; i++)
                    {
                        if (object.ReferenceEquals(this.tabMenuStrip.Items[i], this.currentItem)) { index = i; break; }
                    }
                    if ((index - 1) >= 0)
                    {
                        ClickTab(this.tabMenuStrip.Items[index - 1]);
                    }
                }
            }));
        }

        /// <summary>
        /// An index outside 0 to Count - 1 is ignored silently.
        /// </summary>
        public void SelectTab(int index)
        {
            this.InvokeIfRequired(new Action(() =>
            {
                if (index < this.tabMenuStrip.Items.Count && index >= 0)
                {
                    ClickTab(this.tabMenuStrip.Items[index]);
                }
            }));
        }

        /// <summary>
        /// Mono's PerformClick does not raise the strip's ItemClicked, where the tab is switched,
        /// so there the handler is called as well.
        /// </summary>
        private void ClickTab(ToolStripItem item)
        {
            item.PerformClick();
            if (Type.GetType("Mono.Runtime") != null) TabMenuStrip_ItemClicked(this.tabMenuStrip, new ToolStripItemClickedEventArgs(item));
        }

        /// <summary>
        /// Mono passes an Alt+character that no mnemonic took, such as the tab keys' Alt+1, on to
        /// the form's first MenuStrip, the tab strip, which then holds every key until a click;
        /// there such a character ends here.
        /// </summary>
        protected override bool ProcessDialogChar(char charCode)
        {
            return base.ProcessDialogChar(charCode) || (Type.GetType("Mono.Runtime") != null && ModifierKeys.HasFlag(Keys.Alt));
        }

        public virtual void CloseView()
        {
            this.InvokeIfRequired(new Action(() =>
            {
                this.Close();
            }));
        }

        public DialogResult ShowMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return this.DialogBuilder.ShowMessageBox(text, title, buttons, icon);
        }

        public DialogResult ShowQuestion(string text, string title)
        {
            return this.DialogBuilder.ShowQuestion(text, title, false);
        }

        public DialogResult ShowError(string text, string title)
        {
            return this.DialogBuilder.ShowError(text, title);
        }

        public DialogResult ShowInformation(string text, string title)
        {
            return this.DialogBuilder.ShowInformation(text, title);
        }

        /// <summary>
        /// Queues the work on the UI dispatcher and returns at once; the checks and the dialog run
        /// later in UI_ShowFirmwareUpdate.
        /// </summary>
        public void ShowFirmwareUpdate(string filename)
        {
            this.UITaskDispatcher.ScheduleAction<string>(new Action<string>(UI_ShowFirmwareUpdate), filename);
        }

        /// <summary>
        /// Data that is not a string, or is null, is ignored without a message. A missing file
        /// shows a "not found" box. If the application model refuses the firmware update operation,
        /// the refusal is logged and shown, and the dialog does not open.
        /// </summary>
        private void UI_ShowFirmwareUpdate(object data)
        {
            string filename = data as string;
            if (filename != null)
            {
                if (File.Exists(filename))
                {
                    var guard = this.ApplicationController.ApplicationModel.CanPerformOperation(
                        UI.Model.Main.AppOperation.FWUpdate);
                    if (!guard.IsSuccessful)
                    {
                        Logger.LogError("{0}:{1}:Error opening UI for file [{2}].{3}Exception:{4}",
                            new Object[] { nameof(MainForm), nameof(UI_ShowFirmwareUpdate), filename, Environment.NewLine, guard.Message });
                        System.Windows.Forms.MessageBox.Show(guard.Message, "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    FirmwareUpdateForm.ShowFirmwareUpdateDialog(this.ApplicationController.ApplicationModel, filename);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("File does not exist.", "File not found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Reuses the open downloader window unless it is null, disposed or disposing, in which
        /// case a new one is created and shown. The field is read after the invoke call, so the
        /// caller receives the window in use.
        /// </summary>
        public IDEFDownloaderView ShowDEFDownloader()
        {
            this.InvokeIfRequired(new Action(() =>
            {
                if (this.defDownloaderForm == null || this.defDownloaderForm.IsDisposed || this.defDownloaderForm.Disposing)
                {
                    this.defDownloaderForm = new DEFDownloaderForm();
                    this.defDownloaderForm.Show();
                }
            }));
            return this.defDownloaderForm;
        }

        /// <summary>
        /// Runs the same reuse-or-create logic as ShowDEFDownloader without marshalling, so it must
        /// be called on the UI thread.
        /// </summary>
        private DEFDownloaderForm UI_ShowDEFDownloader()
        {
            if (this.defDownloaderForm == null || this.defDownloaderForm.IsDisposed || this.defDownloaderForm.Disposing)
            {
                this.defDownloaderForm = new DEFDownloaderForm();
                this.defDownloaderForm.Show();
            }
            return this.defDownloaderForm;
        }

        public void ShowUpdateForm()
        {
            this.UITaskDispatcher.ScheduleAction(UI_ShowUpdateForm);
        }

        private void UI_ShowUpdateForm()
        {
            UpdateForm.ShowUpdateDialog();
        }

        public void ShowNotesWindow(string calibrationNotes)
        {
            this.InvokeIfRequired(new Action(() =>
            {
                System.Windows.Forms.MessageBox.Show(calibrationNotes, "Calibration Notes", MessageBoxButtons.OK);
            }));
        }

        /// <summary>
        /// Setting Owner keeps the wizard above the main form. The wizard is positioned manually at
        /// the form's centre: with the form at X = 0, a width of 2568 and a 600-wide wizard, X =
        /// (2568 - 600) / 2 = 984.
        /// </summary>
        public ILoadCalibrationView CreateLoadCalibrationForm()
        {
            LoadCalibrationWizard form = null;
            this.InvokeIfRequired(new Action(() =>
            {
                form = new LoadCalibrationWizard();
                //Make the new WiZard Form a child of the mainForm
                form.Owner = this;
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(this.Location.X + (this.Width - form.Width) / 2, this.Location.Y + (this.Height - form.Height) / 2);
                form.Show();
            }));
            return form;
        }

        public IPortScanView CreatePortScanForm()
        {
            PortScanForm form = null;
            this.InvokeIfRequired<PortScanForm>(() => form = new PortScanForm());
            return form;
        }

        /// <summary>
        /// Opens the dialog in the directory of path with its file name prefilled. The result is
        /// null when the user cancels, otherwise the chosen full file name.
        /// </summary>
        public string GetSavePath(string path, string filter)
        {
            string res = null;
            this.InvokeIfRequired(new Action(() =>
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.InitialDirectory = System.IO.Path.GetDirectoryName(path);
                dialog.FileName = System.IO.Path.GetFileName(path);
                dialog.Filter = filter;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    res = dialog.FileName;
                }
            }));
            return res;
        }
    }
}
