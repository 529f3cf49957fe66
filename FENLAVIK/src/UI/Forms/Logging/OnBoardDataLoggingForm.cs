/*
 * Lets the user configure, run and manage onboard datalogging through the shared controller from
 * ApplicationModel.GetInst().OnboardDataloggingCtrl. The constructor subscribes to the
 * controller's events and starts a 500 ms timer that polls real-time status; controller events may
 * arrive off the UI thread, so each handler is split into a public wrapper that marshals with
 * Invoke or BeginInvoke and an underscore-prefixed worker that touches the controls. The Configure
 * tab reads and writes frequency, switch active state and the checked channels in the tree; the
 * Manage Logs tab asks for log summaries when it is selected, then downloads, erases or formats.
 * Closing the form stops the timer and removes every subscription added in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.Controllers;
using FENLAVIK.Managers;
using FENLAVIK.Models;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Datalogging;
using FENLAVIK.Service;

namespace FENLAVIK.UI.Forms.Logging
{
    public partial class OnBoardDataLoggingForm : Form
    {

        /// <summary>
        /// This is the Windows Forms timer, so Tick runs on the UI thread and RefreshRT can write
        /// labels without marshalling.
        /// </summary>
        private Timer UITimer;

        public OnBoardDataLoggingForm()
        {

            // The controls must exist before the theme colours are applied and before any list is
            // filled below.
            InitializeComponent();
            InitUIColors();

            // Index 0 means Low (false) and index 1 means High (true); _ReloadConfigFields and
            // SetConfig both rely on this mapping, and these items must be added before
            // ReloadConfigFields sets SelectedIndex, or setting index 1 on an empty combo throws.
            SwitchActiveState.Items.Add("Low");
            SwitchActiveState.Items.Add("High");

            // Setup the Manage Logs Tab
            LogList.Items.Clear();
            // Erase and download stay disabled until a log is selected or summaries arrive.
            EraseButton.Enabled = false;
            DonwloadButton.Enabled = false;

            // Every 500 ms RefreshRT pulls status and time-left text from the controller.
            UITimer = new Timer();
            UITimer.Tick += new EventHandler(RefreshRT);
            UITimer.Interval = 500; // in milliseconds
            UITimer.Start();

            // Subscribe to Events related to the onboard-datalogging feature.
            var logCtrl = ApplicationModel.GetInst().OnboardDataloggingCtrl;
            // Each subscription here has a matching removal in DataloggingView_FormClosing;
            // removing with a new delegate works because delegates compare equal by target and
            // method.
            logCtrl.RefreshConfigEv += new DataloggingController.RefreshConfig(ReloadConfigFields);
            logCtrl.CommandStatusEv += new DataloggingController.CommandStatus(CommandStatusEv);
            logCtrl.LogSummariesRcvdEv += new DataloggingController.LogSummariesReceived(LogSummariesReceived);
            logCtrl.EraseLogCbEv += new DataloggingController.EraseLogCb(EraseLogCb);
            logCtrl.LogRegionReceivedEv += new DataloggingController.LogRegionReceivedDel(LogRegionReceivedEv);

            // quick select
            quickSelectChannels.DataSource = QuickSelOptions;
            quickSelectChannels.DisplayMember = "DispName";
            quickSelectChannels.ValueMember = "Value";
            // Starting on Custom means opening the form never changes the checked channels; a
            // programmatic selection does not raise SelectionChangeCommitted either.
            quickSelectChannels.SelectedValue = QuickSelOption.Values.Custom;

            // Fills the fields from the controller's cached Config without asking the device.
            ReloadConfigFields();
        }

        /// <summary>
        /// Applies the shared Theme colours; the designer sets none, so every themed control must
        /// be listed here.
        /// </summary>
        private void InitUIColors()
        {
            this.BackColor = Theme.ApplicationBackColour;
            this.ForeColor = Theme.ForeTextColor;

            Manage.BackColor = Theme.ApplicationBackColour;
            Manage.ForeColor = Theme.ForeTextColor;

            Configure.BackColor = Theme.ApplicationBackColour;
            Configure.ForeColor = Theme.ForeTextColor;

            FrequencyInput.BackColor = Theme.ApplicationBackColour;
            FrequencyInput.ForeColor = Theme.ForeTextColor;

            SwitchActiveState.BackColor = Theme.ApplicationBackColour;
            SwitchActiveState.ForeColor = Theme.ForeTextColor;

            quickSelectChannels.BackColor = Theme.ApplicationBackColour;
            quickSelectChannels.ForeColor = Theme.ForeTextColor;

            LogList.BackColor = Theme.ApplicationBackColour;
            LogList.ForeColor = Theme.ForeTextColor;

            DownloadProgressText.BackColor = Theme.ApplicationBackColour;
            DownloadProgressText.ForeColor = Theme.ForeTextColor;

            DownloadButton.BackColor = Theme.ApplicationBackColour;
            DownloadButton.ForeColor = Theme.ForeTextColor;

            EraseButton.BackColor = Theme.ApplicationBackColour;
            EraseButton.ForeColor = Theme.ForeTextColor;

            FormatButton.BackColor = Theme.ApplicationBackColour;
            FormatButton.ForeColor = Theme.ForeTextColor;

            GetButton.BackColor = Theme.ApplicationBackColour;
            GetButton.ForeColor = Theme.ForeTextColor;

            SetButton.BackColor = Theme.ApplicationBackColour;
            SetButton.ForeColor = Theme.ForeTextColor;

            StartButton.BackColor = Theme.ApplicationBackColour;
            StartButton.ForeColor = Theme.ForeTextColor;


            StopButton.BackColor = Theme.ApplicationBackColour;
            StopButton.ForeColor = Theme.ForeTextColor;


            ChannelTreeView.BackColor = Theme.ApplicationBackColour;
            ChannelTreeView.ForeColor = Theme.ForeTextColor;
            // Tree lines use the highlight colour so they stay visible against the themed
            // background.
            ChannelTreeView.LineColor = Theme.SelectedHighlightColor;

            //labels
            label1.BackColor = Theme.ApplicationBackColour;
            label1.ForeColor = Theme.ForeTextColor;

            label6.BackColor = Theme.ApplicationBackColour;
            label6.ForeColor = Theme.ForeTextColor;

            label10.BackColor = Theme.ApplicationBackColour;
            label10.ForeColor = Theme.ForeTextColor;

            label2.BackColor = Theme.ApplicationBackColour;
            label2.ForeColor = Theme.ForeTextColor;

            label3.BackColor = Theme.ApplicationBackColour;
            label3.ForeColor = Theme.ForeTextColor;

            label5.BackColor = Theme.ApplicationBackColour;
            label5.ForeColor = Theme.ForeTextColor;

            label8.BackColor = Theme.ApplicationBackColour;
            label8.ForeColor = Theme.ForeTextColor;

            label9.BackColor = Theme.ApplicationBackColour;
            label9.ForeColor = Theme.ForeTextColor;
        }


        /// <summary>
        /// Only failures are reported; the message box runs on its own thread so this method
        /// returns at once instead of blocking until the user clicks OK.
        /// </summary>
        private void _CommandStatusEv(bool success, string text) {
            if (!success)
            {
                System.Threading.Thread t = new System.Threading.Thread(() => { System.Windows.Forms.MessageBox.Show(text + "\n" + Strings.GenericErrorLogMessage, "Can't complete operation", MessageBoxButtons.OK); });
                t.Start();
            }
        }

        /// <summary>
        /// Invoke is synchronous, so the controller's calling thread waits until _CommandStatusEv
        /// returns, which is quick because the box is shown on another thread.
        /// </summary>
        private void CommandStatusEv(bool success, string text) {

            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { _CommandStatusEv(success, text); }));
            }
            else
            {
                _CommandStatusEv(success, text);
            }
        }


        /// <summary>
        /// Asks for a CSV path and exports the finished log there. An empty file name shows
        /// "Aborted"; a non-empty name with a non-OK result shows nothing. The progress bar is
        /// reset to 0 on every path.
        /// </summary>
        private void LogDownloadedSuccessfully(LogModel log)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = "Save log to file";
            sfd.Filter = "Comma Separated Value | *.csv";
            DialogResult res = sfd.ShowDialog();

            if (sfd.FileName != "" && res == DialogResult.OK) 
            {
                // The exporter reports failure by returning false, not by throwing, so only a
                // message box is shown.
                if (!LogModelFileExporterService.ExportLogModelToFile(log, sfd.FileName)) {
                    MessageBox.Show(Strings.Failure + "\n" + Strings.GenericErrorLogMessage, "Saving Log - Error");
                }

            } else if (sfd.FileName == "")
            {
                MessageBox.Show("Aborted", "Save log to file");
            }


            ProgressBar.Value = 0;

        }

        /// <summary>
        /// Called once per received region of a log. Progress is currEntryIdx * 100 / NumEntries
        /// with integer division, e.g. entry 250 of 1000 gives 25, against the bar's default
        /// Maximum of 100. When currEntryIdx reaches or passes NumEntries the download counts as
        /// complete; a log with 0 entries goes straight to completion, so the division is never
        /// reached with a zero divisor.
        /// </summary>
        private void _LogRegionReceivedEv(bool success, byte logIdx, uint currEntryIdx, String errorText) {
            if (!success)
            {
                // On failure the progress text and bar keep their last values.
                MessageBox.Show("Couldn't receive log.\n" + Strings.GenericErrorLogMessage, "Downloading Log - Error", MessageBoxButtons.OK);
                return;
            }

            // The log model is looked up by index on every region so NumEntries comes from the
            // controller's current data.
            LogModel l = ApplicationModel.GetInst().OnboardDataloggingCtrl.GetLogModel(logIdx);

            if (currEntryIdx >= l.NumEntries)
            {
                DownloadProgressText.Text = "Donwload Completed!";
                ProgressBar.Value = ProgressBar.Maximum;
                LogDownloadedSuccessfully(l);
            }
            else
            {
                DownloadProgressText.Text = String.Format("Downloading log {0}...\nEntry {1}/{2}", logIdx, currEntryIdx, l.NumEntries);
                ProgressBar.Value = (int)(((uint)currEntryIdx * 100) / l.NumEntries);
            }
        }

        /// <summary>
        /// Unlike the other wrappers this uses BeginInvoke, so the controller is not blocked during
        /// a download and the regions are processed on the UI thread in the order they were queued.
        /// </summary>
        private void LogRegionReceivedEv(bool success, byte logIdx, uint currEntryIdx, String errorText)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    _LogRegionReceivedEv(success, logIdx, currEntryIdx, errorText);
                }));
            }
            else
            {
                _LogRegionReceivedEv(success, logIdx, currEntryIdx, errorText);
            }
        }

        /// <summary>
        /// Both outcomes show a box on a separate thread; the in-progress message relies on
        /// RefreshRT updating the Status label, which comes from the controller.
        /// </summary>
        private void _EraseLogCb(bool successfullyInitiated)
        {
            if (!successfullyInitiated)
            {
                System.Threading.Thread t = new System.Threading.Thread(() => { MessageBox.Show("Couldn't erase log\n" + Strings.GenericErrorLogMessage, "Erasing Log - Error", MessageBoxButtons.OK); });
                t.Start();
            }
            else
            {
                System.Threading.Thread t = new System.Threading.Thread(() => { MessageBox.Show("Currently erasing log. \n\nPlease wait until the 'Status' label changes to 'Idle' before executing other commands", "Erasing Log - In progress", MessageBoxButtons.OK); });
                t.Start();
            }

        }

        /// <summary>
        /// Same synchronous marshalling pattern as CommandStatusEv.
        /// </summary>
        private void EraseLogCb(bool successfullyInitiated)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { _EraseLogCb(successfullyInitiated); }));
            }
            else
            {
                _EraseLogCb(successfullyInitiated);
            }
        }

        #region LogConfiguration


        /// <summary>
        /// Rebuilds the Configure tab from the controller's Config, discarding any unsent edits to
        /// frequency, switch state or checked channels. FrequencyInput only accepts 0 to 50
        /// (designer maximum, default minimum), so a larger config.Frequency would throw here.
        /// </summary>
        private void _ReloadConfigFields()
        {

            DataloggingController.ConfigParams config = ApplicationModel.GetInst().OnboardDataloggingCtrl.Config;
            SwitchActiveState.SelectedIndex = (config.SwitchActiveState) ? 1 : 0;
            FrequencyInput.Value = config.Frequency;
            FillChannels(config.LoggedChannels);
        }

        /// <summary>
        /// Raised by the controller's RefreshConfigEv and also called directly from the
        /// constructor.
        /// </summary>
        public void ReloadConfigFields()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { _ReloadConfigFields(); }));
            }
            else
            {
                _ReloadConfigFields();
            }
        }

        /// <summary>
        /// Only sends a request; the fields update later when the controller raises
        /// RefreshConfigEv, which calls ReloadConfigFields.
        /// </summary>
        public void GetConfig()
        {
            ApplicationModel.GetInst().OnboardDataloggingCtrl.GetConfig();
        }

        /// <summary>
        /// Index 0 maps to false and any other index to true, including -1 when nothing is
        /// selected. FrequencyInput has no decimal places, so the cast to ushort keeps the whole
        /// value.
        /// </summary>
        public void SetConfig()
        {
            bool switchActiveState = (SwitchActiveState.SelectedIndex == 0) ? false : true;
            ApplicationModel.GetInst().OnboardDataloggingCtrl.SetConfig((ushort)FrequencyInput.Value, switchActiveState, GetSelectedChannels());
        }

        #region Realtime
        /// <summary>
        /// Empty strings leave the labels unchanged, so the designer's "Not Init" or the last known
        /// value stays visible. Both tabs show the same status text.
        /// </summary>
        private void RefreshRT(object myObject, EventArgs evs)
        {
            string stat, timeLeft;
            ApplicationModel.GetInst().OnboardDataloggingCtrl.GetRealTimeVariables(out stat, out timeLeft);

            if (stat != "")
            {
                Status.Text = stat;
                Status2.Text = stat;
            }
            if (timeLeft != "")
            {
                TimeLeft.Text = timeLeft;
            }

        }
        #endregion
        #region Quick Select

        /// <summary>
        /// Clears every check, then with standard true re-checks only links whose StandardLogging
        /// is set; a category ends checked when any of its children is checked. Example: children A
        /// (standard) and B (not) give A checked, B unchecked, category checked. These programmatic
        /// changes raise AfterCheck with Action Unknown, so TreeView_AfterCheck does not cascade
        /// them.
        /// </summary>
        private void CheckUncheckItems(bool standard)
        {

            foreach (TreeNode category in ChannelTreeView.Nodes)
            {
                category.Checked = false;
                foreach (TreeNode node in category.Nodes)
                {
                    DataLinkModel dl = node.Tag as DataLinkModel;
                    if (dl != null)
                    {
                        node.Checked = false;
                        if (standard && dl.StandardLogging)
                        {
                            node.Checked = true;
                        }

                        if (!category.Checked)
                        {
                            category.Checked = node.Checked;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Custom leaves the tree as the user set it.
        /// </summary>
        private void ApplySelectionLogic(QuickSelOption.Values SelValue)
        {
            switch (SelValue)
            {
                case QuickSelOption.Values.None:          // None
                    CheckUncheckItems(false);
                    break;
                case QuickSelOption.Values.Standard:      // Standard
                    CheckUncheckItems(true);
                    break;
                case QuickSelOption.Values.Custom:        // Custom
                default:
                    break;
            }
        }

        /// <summary>
        /// Fires only when the user commits a choice, not when SelectedValue is set in code.
        /// </summary>
        private void quickSelectChannels_SelectionChangeCommitted(object sender, EventArgs e)
        {
            QuickSelOption selopt = quickSelectChannels.SelectedItem as QuickSelOption;
            if (selopt != null)
            {
                ApplySelectionLogic(selopt.Value);
            }
        }



        /// <summary>
        /// List order is the dropdown order; Custom comes first to match the initial selection.
        /// </summary>
        private readonly List<QuickSelOption> QuickSelOptions = new List<QuickSelOption>()
        {
            new QuickSelOption("Custom", "User-defined data links", QuickSelOption.Values.Custom),
            new QuickSelOption("Standard ", "Pre-selects only the most-used data links", QuickSelOption.Values.Standard),
            new QuickSelOption("None", "De-selects all data links", QuickSelOption.Values.None),
        };


        /// <summary>
        /// Immutable item bound to quickSelectChannels; its private setters mean values are fixed
        /// at construction.
        /// </summary>
        private class QuickSelOption
        {

            public string DispName { get; private set; }
            public string ToolTipText { get; private set; }
            public Values Value { get; private set; }


            public QuickSelOption(string name, string tooltiptext, Values value)
            {
                DispName = name;
                ToolTipText = tooltiptext;
                Value = value;
            }

            public enum Values
            {
                Custom,
                Standard,
                None
            }
        }


        #endregion Quick Select

        #region Logs List

        /// <summary>
        /// Collects the Ids of checked second-level nodes only; category check state is ignored, so
        /// a checked category with no checked children adds nothing. Order follows the tree, and
        /// the result is empty when nothing is checked.
        /// </summary>
        public List<ushort> GetSelectedChannels()
        {
            List<ushort> channelIDList = new List<ushort>();
            foreach (TreeNode category in ChannelTreeView.Nodes)
            {
                foreach (TreeNode node in category.Nodes)
                {
                    if (node.Checked)
                    {
                        DataLinkModel dl = node.Tag as DataLinkModel;
                        if (dl != null)
                        {
                            channelIDList.Add(dl.Id);
                        }
                    }

                }
            }
            return channelIDList;
        }

        /// <summary>
        /// Builds the tree view. The top level nodes are the Data Categories, their children are the Data Links
        /// shown in the tree. A Data Link is checked when it is in the selected channels, and its category is checked with it.
        /// Categories without any Data Link are not added.
        /// </summary>
        /// <param name="selectedChannels"></param>
        public void FillChannels(List<ushort> selectedChannels)
        {
            // The order of this list decides the order of the top-level nodes.
            List<CategoryB> listOfCategories = Categories.listOfCategories;

            // The tree is rebuilt from scratch, so previous check states are lost.
            ChannelTreeView.Nodes.Clear();
            TreeNode catNode;
            TreeNode chNode;
            foreach (CategoryB dc in listOfCategories)
            {
                catNode = new TreeNode(dc.ToString());
                foreach (DataLinkModel dl in ApplicationModel.GetInst().ECUDataModel.getDataLinksForCategory(dc, false))
                {
                    // Links with ViewInTree false are never shown, so they can never be sent by
                    // SetConfig.
                    if (dl.ViewInTree)
                    {
                        chNode = new TreeNode(dl.Name);
                        // Tag carries the model so GetSelectedChannels and CheckUncheckItems can
                        // read Id and StandardLogging back.
                        chNode.Tag = dl;
                        catNode.Nodes.Add(chNode);

                        if (selectedChannels.Contains(dl.Id))
                        {
                            catNode.Checked = true;
                            chNode.Checked = true;
                        }
                    }
                }
                if (catNode.Nodes.Count > 0)
                {
                    ChannelTreeView.Nodes.Add(catNode);
                }
            }

        }

        /// <summary>
        /// Recursively sets every descendant; each assignment raises AfterCheck with Action
        /// Unknown, which TreeView_AfterCheck ignores, so recursion is driven only from here.
        /// </summary>
        private void CheckAllChildNodes(TreeNode treeNode, bool nodeChecked)
        {
            foreach (TreeNode node in treeNode.Nodes)
            {
                node.Checked = nodeChecked;
                if (node.Nodes.Count > 0)
                {
                    // If the current node has child nodes, call the CheckAllChildsNodes method recursively.
                    this.CheckAllChildNodes(node, nodeChecked);
                }
            }
        }

        /// <summary>
        /// Only user clicks or key presses cascade from a parent to its children; checking a child
        /// by hand does not update its category.
        /// </summary>
        void TreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Action != TreeViewAction.Unknown)
            {
                if (e.Node.Nodes.Count > 0)
                {
                    this.CheckAllChildNodes(e.Node, e.Node.Checked);
                }
            }
        }

        #endregion Logs List

        #endregion

        #region ManageLogs
        //////////////////// Manage list of logs /////////////
        private void _LogSummariesReceived()
        {
            // Rebuilds the list from the controller's Logs; each item shows its LogModel text.
            // Buttons are enabled when any log exists, even with no selection, in which case the
            // click handlers do nothing.
            LogList.Items.Clear();
            foreach (LogModel l in ApplicationModel.GetInst().OnboardDataloggingCtrl.Logs)
            {
                LogList.Items.Add(l);
            } 

            if (LogList.Items.Count > 0) 
            {
                DownloadButton.Enabled = true;
                EraseButton.Enabled = true;
            }
            else
            {
                DownloadButton.Enabled = false;
                EraseButton.Enabled = false;
            }
        }

        /// <summary>
        /// Raised after UpdateLogsSummary, which the Manage Logs tab requests when selected.
        /// </summary>
        private void LogSummariesReceived()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { _LogSummariesReceived(); }));
            }
            else
            {
                _LogSummariesReceived();
            }
        }

        #endregion 

        /// <summary>
        /// A new ToolTip is created on every hover and shown over the form.
        /// </summary>
        private void DonwloadButton_MouseHover(object sender, EventArgs e)
        {
            ToolTip t = new ToolTip();
            t.Show("Downloads the selected logs to files", this);
        }

        private void SetButton_Click(object sender, EventArgs e)
        {
            SetConfig();
        }

        private void GetButton_Click(object sender, EventArgs e)
        {
            GetConfig();
        }

        /// <summary>
        /// Stops the timer so RefreshRT does not run after closing, and unsubscribes so the
        /// long-lived controller no longer references this form or calls into its disposed
        /// controls.
        /// </summary>
        private void DataloggingView_FormClosing(object sender, FormClosingEventArgs e)
        {
            UITimer.Stop();

            DataloggingController dlCtrl = ApplicationModel.GetInst().OnboardDataloggingCtrl;
            dlCtrl.RefreshConfigEv -= new DataloggingController.RefreshConfig(ReloadConfigFields);
            dlCtrl.CommandStatusEv -= new DataloggingController.CommandStatus(CommandStatusEv);
            dlCtrl.LogSummariesRcvdEv -= new DataloggingController.LogSummariesReceived(LogSummariesReceived);
            dlCtrl.EraseLogCbEv -= new DataloggingController.EraseLogCb(EraseLogCb);
            dlCtrl.LogRegionReceivedEv -= new DataloggingController.LogRegionReceivedDel(LogRegionReceivedEv);
        }

        #region Buttons

        /// <summary>
        /// Index 1 is the Manage Logs tab; selecting it requests fresh summaries, answered
        /// asynchronously through LogSummariesRcvdEv.
        /// </summary>
        private void TabControl_IndexChanged(object sender, EventArgs e)
        {
            int i = TabControl.SelectedIndex;
            switch (i)
            {
                case 0:
                    break;
                case 1:
                    DataloggingController dlCtrl = ApplicationModel.GetInst().OnboardDataloggingCtrl;
                    dlCtrl.UpdateLogsSummary();
                    break;
            }

        }

        private void StartButton_Click(object sender, EventArgs e)
        {
            ApplicationModel.GetInst().OnboardDataloggingCtrl.Start();
        }

        private void StopButton_Click(object sender, EventArgs e)
        {
            ApplicationModel.GetInst().OnboardDataloggingCtrl.Stop();
        }

        /// <summary>
        /// Sends the selected log's Idx; progress then arrives through LogRegionReceivedEv.
        /// </summary>
        private void DownloadButton_Click(object sender, EventArgs e)
        {
            if (LogList.SelectedIndex >= 0)
            {
                LogModel l = LogList.SelectedItem as LogModel;
                if (l != null) 
                {
                    ApplicationModel.GetInst().OnboardDataloggingCtrl.DownloadLog(l.Idx);
                }
            }
        }

        /// <summary>
        /// The item is removed from the list immediately, before the controller confirms; the
        /// outcome is reported later through EraseLogCb.
        /// </summary>
        private void EraseButton_Click(object sender, EventArgs e)
        {
            if (LogList.SelectedIndex >= 0)
            {
                LogModel l = LogList.SelectedItem as LogModel;
                if (l != null) 
                {
                    ApplicationModel.GetInst().OnboardDataloggingCtrl.EraseLog(l.Idx);
                    LogList.Items.RemoveAt(LogList.SelectedIndex);
                }
            }
        }

        /// <summary>
        /// No confirmation is asked and the log list is not refreshed here.
        /// </summary>
        private void FormatButton_Click(object sender, EventArgs e)
        {
            ApplicationModel.GetInst().OnboardDataloggingCtrl.FormatMemory();
        }

        /// <summary>
        /// Keeps Download and Erase enabled only while a log is selected.
        /// </summary>
        private void LogList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (LogList.SelectedIndex == -1)
            {
                DownloadButton.Enabled = false;
                EraseButton.Enabled = false;
            }
            else
            {
                DownloadButton.Enabled = true;
                EraseButton.Enabled = true;
            }
        }

        #endregion

    }
}
