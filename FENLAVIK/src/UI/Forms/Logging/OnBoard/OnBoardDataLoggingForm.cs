/*
 * Presents a two-tab dialog for configuring on-board data logging and managing stored logs,
 * working as a passive view. Each public setter stores its value and schedules a private Update
 * method on a low-speed task dispatcher, and that method rewrites the labels, combo boxes, channel
 * tree and log list. User actions go the other way, from the UI callbacks into protected On
 * methods that raise the view events. The channel selection lives in Configuration.ChannelIds,
 * which tree checks, quick-select filters and incoming configurations all edit or read, while
 * UpdateSelectedChannelsCount keeps the count label and the over-limit error in step with it.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Models.Datalogging;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Dispatcher;
using FENLAVIK.UI.Forms.Common;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Views.Logging.OnBoard;
using FENLAVIK.UI.Views.MessageBoxes;
using System.Collections.Generic;
using System.Windows.Forms;
using System;
using System.Linq;

namespace FENLAVIK.UI.Forms.Logging.OnBoard
{
    /// <summary>
    /// Winforms implementation of the OnBoardDataLoggingForm.
    /// </summary>
    public partial class OnBoardDataLoggingForm : Form, IDataLoggingView
    {
        IApplicationModel ApplicationModel { get; set; }
        /// <summary>
        /// Fetched once when the form is constructed; every setter and both download callbacks
        /// schedule their control updates on this dispatcher.
        /// </summary>
        TaskDispatcher TaskDispatcher { get; } = TaskDispatcherRegistry.INSTANCE.GetLowSpeedDispatcher();

        /// <summary>
        /// Status codes compared against Status; UpdateStatus treats any other value as unusable
        /// and disables the whole tab control.
        /// </summary>
        public const float ECU_DL_STATUS_IDLE = 1f;
        public const float ECU_DL_STATUS_LOGGING = 2f;
        /// <summary>
        /// Reads the Status property, so it reflects the most recently assigned value even if the
        /// scheduled UpdateStatus has not yet run.
        /// </summary>
        bool IsIdle { get => Status == ECU_DL_STATUS_IDLE; }
        bool isDownloading;
        float status;
        public float currentLogEntries;
        List<LogModel> logs;
        List<DataLinkModel> availableChannels;
        List<string> errors;
        /// <summary>
        /// Messages raised by the form itself, currently only the over-limit channel message;
        /// UpdateErrors shows them ahead of the supplied Errors, and assigning Errors does not
        /// replace them.
        /// </summary>
        List<string> localErrors = new List<string>();

        public DataLoggingInformation information;

        public DataLoggingConfiguration configuration;

        /// <summary>
        /// Bound to logList in the constructor; UpdateLogs either swaps its DataSource or resets
        /// its bindings.
        /// </summary>
        BindingSource bindingSource = new BindingSource();

        public bool IsDownloading
        {
            // The field is assigned before scheduling, so DownloadButton_Click sees the new state
            // at once, while the button caption changes only when UpdateDownloadingStatus runs.
            get => isDownloading; set
            {
                isDownloading = value;
                TaskDispatcher.ScheduleAction(UpdateDownloadingStatus, value);
            }
        }
        public float Status
        {
            get => status; set
            {
                status = value;
                TaskDispatcher.ScheduleAction(UpdateStatus, value);
            }
        }
        public string StatusText
        {
            // No backing field: the getter reads statusLabel.Text, so it returns the old text
            // until the scheduled UpdateStatusText has run.
            get => statusLabel.Text; set
            {
                TaskDispatcher.ScheduleAction(UpdateStatusText, value);
            }
        }
        public float CurrentLogEntries
        {
            get => currentLogEntries; set
            {
                currentLogEntries = value;
                TaskDispatcher.ScheduleAction(UpdateCurrentLogEntries, value);
            }
        }
        public List<LogModel> Logs
        {
            get => logs; set
            {
                // The same list instance is later sorted in place and bound by UpdateLogs, so the
                // caller's list is reordered.
                logs = value;
                TaskDispatcher.ScheduleAction(UpdateLogs, logs);
            }
        }

        public List<DataLinkModel> AvailableChannels
        {
            get => availableChannels; set
            {
                availableChannels = value;
                // Scheduled without an argument: UpdateAvailableChannels reads AvailableChannels
                // and Configuration when it runs, so it uses whatever values are current then.
                TaskDispatcher.ScheduleAction(UpdateAvailableChannels);
            }
        }
        public List<string> Errors
        {
            get => errors; set
            {
                errors = value;
                TaskDispatcher.ScheduleAction(UpdateErrors, value);
            }
        }

        public DataLoggingInformation Information
        {
            get => information; set
            {
                information = value;
                // UpdateInformation ends by re-applying Configuration, so the order in which
                // Information and Configuration arrive does not matter for the shown selection.
                TaskDispatcher.ScheduleAction(UpdateInformation, information);
            }
        }
        public DataLoggingConfiguration Configuration
        {
            get => configuration; set
            {
                configuration = value;
                TaskDispatcher.ScheduleAction(UpdateConfiguration, configuration);
            }
        }

        /// <summary>
        /// Sorts ascending by Timestamp in place. If the same list instance is assigned again the
        /// DataSource comparison is equal, so ResetBindings(true) is needed for the list box to
        /// show the re-sorted or changed contents; a different instance is bound directly. Download
        /// and erase are enabled only when at least one log exists.
        /// </summary>
        void UpdateLogs(List<LogModel> logs)
        {
            logs.Sort((l1, l2) => { return l1.Timestamp.CompareTo(l2.Timestamp); });
            if (bindingSource.DataSource != logs)
            {
                bindingSource.DataSource = logs;
            }
            else
            {
                bindingSource.ResetBindings(true);
            }
            logCountLabel.Text = $"{logs.Count}";
            if (logs.Count > 0)
            {
                downloadButton.Enabled = true;
                eraseButton.Enabled = true;
            }
            else
            {
                downloadButton.Enabled = false;
                eraseButton.Enabled = false;
            }

        }
        /// <summary>
        /// Local errors come first, then the supplied ones, with null treated as none; both tabs
        /// show the same text, one message per line, and an empty result clears both labels.
        /// </summary>
        void UpdateErrors(List<string> errors)
        {
            var allErrors = new List<string>(localErrors);
            if (errors != null)
                allErrors.AddRange(errors);
            configureFeedbackLabel.Text = string.Join<string>(Environment.NewLine, allErrors);
            logsFeedBackLabel.Text = string.Join<string>(Environment.NewLine, allErrors);
        }
        void UpdateCurrentLogEntries(float value)
        {
            CurrNumEntriesLabel.Text = $"{value}";
        }
        void UpdateDownloadingStatus(bool isDownloading)
        {
            if (isDownloading)
            {
                downloadButton.Text = "Cancel";
            }
            else
            {
                downloadButton.Text = "Download";
                progressBar.Value = 0;
            }
        }
        /// <summary>
        /// For idle or logging, the tab control is enabled and the configuration controls plus
        /// erase and download are enabled only when idle, so they are locked while logging.
        /// Example: status 2 disables them and sets the caption to "Stop Logging". The enabled
        /// flags come from IsIdle, meaning the current Status, while the caption comes from the
        /// parameter. Any other value, such as 0, disables the entire tab control and leaves the
        /// caption unchanged.
        /// </summary>
        void UpdateStatus(float status)
        {
            if (status == ECU_DL_STATUS_IDLE || status == ECU_DL_STATUS_LOGGING)
            {
                TabControl.Enabled = true;
                selectedChannelsTreeView.Enabled = IsIdle;
                selectionOptions.Enabled = IsIdle;
                switchActiveState.Enabled = IsIdle;
                frequencies.Enabled = IsIdle;
                eraseButton.Enabled = IsIdle;
                downloadButton.Enabled = IsIdle;
                if (status == ECU_DL_STATUS_LOGGING)
                {
                    toggleLoggingButton.Text = "Stop Logging";
                }
                else
                {
                    toggleLoggingButton.Text = "Start Logging";
                }
                return;
            }
            TabControl.Enabled = false;
        }
        /// <summary>
        /// Rebuilds the tree from scratch. Each category node is created when the first visible
        /// channel of that category is met, and channel nodes under it carry their DataLinkModel in
        /// Tag. Channels with ViewInTree false are skipped. A channel whose Id is in ChannelIds is
        /// checked together with its category; these programmatic checks raise AfterCheck with
        /// action Unknown, which the AfterCheck handler ignores.
        /// </summary>
        void UpdateAvailableChannels()
        {
            var availableChannels = AvailableChannels;
            var selectedChannels = Configuration.ChannelIds;
            var treeNodes = new Dictionary<string, TreeNode>();
            selectedChannelsTreeView.Nodes.Clear();
            foreach (var datalink in availableChannels)
            {
                if (datalink.ViewInTree)
                {
                    if (!treeNodes.TryGetValue(datalink.Category.Name.ToLower(), out TreeNode categoryNode))
                    {
                        categoryNode = new TreeNode(datalink.Category.ToString());
                        treeNodes[datalink.Category.ToString().ToLower()] = categoryNode;
                        selectedChannelsTreeView.Nodes.Add(categoryNode);
                    }
                    TreeNode dataLinkNode = new TreeNode(datalink.Name)
                    {
                        Tag = datalink
                    };
                    categoryNode.Nodes.Add(dataLinkNode);
                    if (selectedChannels.Contains(datalink.Id))
                    {
                        categoryNode.Checked = true;
                        dataLinkNode.Checked = true;
                    }
                }
            }
            UpdateSelectedChannelsCount();
        }
        /// <summary>
        /// Re-syncs the check boxes of the existing nodes with ChannelIds without rebuilding the
        /// tree. A category is checked if any of its children is, so one selected channel out of
        /// three leaves the category checked.
        /// </summary>
        void UpdateSelectedChannels()
        {
            var selectedChannels = Configuration.ChannelIds;
            foreach (TreeNode categoryNode in selectedChannelsTreeView.Nodes)
            {
                bool categoryChecked = false;
                foreach (TreeNode dataLinkNode in categoryNode.Nodes)
                {
                    if (dataLinkNode.Tag is DataLinkModel dataLinkModel)
                    {
                        dataLinkNode.Checked = selectedChannels.Contains(dataLinkModel.Id);
                    }
                    categoryChecked |= dataLinkNode.Checked;
                }
                categoryNode.Checked = categoryChecked;
            }
            UpdateSelectedChannelsCount();
        }
        void UpdateStatusText(string status)
        {
            statusLabel.Text = status;
            Status2.Text = status;
        }
        void UpdateInformation(DataLoggingInformation information)
        {
            TabControl.Enabled = information.IsSupported;
            // ConvertAll boxes each frequency because Items.AddRange takes an object array.
            frequencies.Items.AddRange(information.AvailableFrequencies.ConvertAll(val => (object)val).ToArray());
            // The configuration can have been shown before its frequency was in the list.
            UpdateConfiguration(Configuration);
        }
        void UpdateConfiguration(DataLoggingConfiguration configuration)
        {
            // Each combo handler is detached while its selection is set, so pushing a
            // configuration into the controls does not raise DataLoggingConfigurationChanged back
            // to the sender.
            UpdateSelectedChannels(); frequencies.SelectedValueChanged -= Frequencies_SelectedValueChanged;
            frequencies.SelectedItem = configuration.Frequency;
            frequencies.SelectedValueChanged += Frequencies_SelectedValueChanged;
            switchActiveState.SelectedValueChanged -= SwitchActiveState_SelectedValueChanged;
            // True maps to index 1 ("High") and false to 0 ("Low"), matching the order the
            // constructor adds the items.
            switchActiveState.SelectedIndex = configuration.SwitchActiveState ? 1 : 0;
            switchActiveState.SelectedValueChanged += SwitchActiveState_SelectedValueChanged;
        }

        /// <summary>
        /// A null filter, from no selected option or an option without one, does nothing. Otherwise
        /// every category is walked and ChannelIds is rebuilt from scratch with the ids the filter
        /// accepts, replacing the previous selection before the count is refreshed and the change
        /// is raised.
        /// </summary>
        void ApplyTreeViewFilter(Func<TreeNode, bool> filter)
        {
            if (filter != null)
            {
                var ids = new List<ushort>();
                foreach (TreeNode categoryNode in selectedChannelsTreeView.Nodes)
                {
                    ApplyTreeNodeFilter(categoryNode, filter, ids);
                }
                Configuration.ChannelIds.Clear();
                Configuration.ChannelIds.AddRange(ids);
                UpdateSelectedChannelsCount();
                TriggerConfigurationChanged();
            }
        }

        /// <summary>
        /// Depth-first walk. A node ends up checked if the filter accepts it or any descendant was
        /// selected, so a category is checked whenever one of its channels is, even when the filter
        /// rejects the category node itself. Only nodes tagged with a DataLinkModel add ids. The
        /// returned state feeds the parent's OR.
        /// </summary>
        bool ApplyTreeNodeFilter(TreeNode node, Func<TreeNode, bool> filter, List<ushort> ids)
        {
            bool selected = filter(node);
            if (selected)
            {
                if (node.Tag is DataLinkModel datalinknode)
                {
                    ids.Add(datalinknode.Id);
                }
            }
            foreach (TreeNode childnode in node.Nodes)
            {
                selected |= ApplyTreeNodeFilter(childnode, filter, ids);
            }
            node.Checked = selected;
            return selected;
        }
        IMessageBoxDialog MessageBoxDialog { get; set; }
        /// <summary>
        /// Added to localErrors once when the channel count exceeds the maximum, and removed when
        /// the count is back within range.
        /// </summary>
        const string INVALID_CONFIGURATION = "Invalid configuration! Only valid configurations will be saved.";

        /// <summary>
        /// Constructor.
        /// </summary>
        public OnBoardDataLoggingForm()
        {
            // Controls must exist before anything touches them. Default Information and
            // Configuration objects are assigned so the scheduled Update methods, which
            // dereference both, always have instances to read.
            InitializeComponent();
            MessageBoxDialog = new ControlMessageBoxDialog(this);
            logList.DataSource = bindingSource;
            Information = new DataLoggingInformation();
            Configuration = new DataLoggingConfiguration();
            frequencies.SelectedValueChanged += Frequencies_SelectedValueChanged;
            selectedChannelsTreeView.AfterCheck += SelectedChannelsTreeView_AfterCheck;
            // The initial index is set before the handler is attached, so opening the form does
            // not apply a quick-select filter.
            selectionOptions.Items.AddRange(DataLinkTreeNodeSelectionOption.GetOptions());
            selectionOptions.SelectedIndex = 0;
            selectionOptions.SelectedValueChanged += SelectionOptions_SelectedValueChanged;
            // Low must stay at index 0 and High at index 1, the mapping used by
            // UpdateConfiguration and SwitchActiveState_SelectedValueChanged.
            switchActiveState.Items.Add("Low");
            switchActiveState.Items.Add("High");
            switchActiveState.SelectedValueChanged += SwitchActiveState_SelectedValueChanged;
            eraseButton.Enabled = false;
            DonwloadButton.Enabled = false;
        }
        void Frequencies_SelectedValueChanged(object sender, EventArgs e)
        {
            // Falls back to the current Frequency when nothing is selected. The expression has
            // type object, so the cast is an unboxing and needs each item to be a boxed ushort,
            // otherwise it throws InvalidCastException.
            Configuration.Frequency = (ushort)(frequencies?.SelectedItem ?? Configuration.Frequency);
            TriggerConfigurationChanged();
        }
        void SwitchActiveState_SelectedValueChanged(object sender, EventArgs e)
        {
            Configuration.SwitchActiveState = switchActiveState.SelectedIndex == 1;
            TriggerConfigurationChanged();
        }

        void SelectionOptions_SelectedValueChanged(object sender, EventArgs e)
        {
            ApplyTreeViewFilter((selectionOptions.SelectedItem as DataLinkTreeNodeSelectionOption)?.Filter);
        }
        /// <summary>
        /// For a channel node, a check adds its Id only if it is absent, so no duplicates arise,
        /// and an uncheck removes it. It then sets every descendant to the same state and recurses.
        /// The recursion happens here because programmatic checks raise AfterCheck with action
        /// Unknown, which the handler skips. Example: unchecking a category holding channels 3 and
        /// 7 removes both ids.
        /// </summary>
        void CheckAllChildNodes(TreeNode treeNode, bool nodeChecked)
        {
            if (treeNode.Tag is DataLinkModel dataLinkModel)
            {
                if (nodeChecked)
                {
                    int index = Configuration.ChannelIds.IndexOf(dataLinkModel.Id);
                    if (index >= 0)
                    {
                        Configuration.ChannelIds[index] = dataLinkModel.Id;
                    }
                    else
                    {
                        Configuration.ChannelIds.Add(dataLinkModel.Id);
                    }
                }
                else
                {
                    Configuration.ChannelIds.Remove(dataLinkModel.Id);
                }
            }
            foreach (TreeNode node in treeNode.Nodes)
            {
                node.Checked = nodeChecked;
                CheckAllChildNodes(node, nodeChecked);
            }
        }
        void SelectedChannelsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Only mouse or keyboard changes pass. Quick-select is reset to its first option with
            // its handler detached, so a manual choice is not overwritten by re-applying a filter.
            if (e.Action != TreeViewAction.Unknown)
            {
                selectionOptions.SelectedValueChanged -= SelectionOptions_SelectedValueChanged;
                selectionOptions.SelectedIndex = 0;
                selectionOptions.SelectedValueChanged += SelectionOptions_SelectedValueChanged;
                CheckAllChildNodes(e.Node, e.Node.Checked);
                UpdateSelectedChannelsCount();
                TriggerConfigurationChanged();
            }
        }
        /// <summary>
        /// Example with a maximum of 8: ten selected channels give a red "10 (Reduce to 8)" and the
        /// invalid-configuration message is added once. At eight or fewer the message is removed
        /// and the default color restored. The error labels are refreshed each time with the
        /// current Errors.
        /// </summary>
        void UpdateSelectedChannelsCount()
        {
            string reduceMessage = "";
            if (Configuration.ChannelIds.Count > Information.MaximumNumberOfChannels)
            {
                NumSelChansLabel.ForeColor = System.Drawing.Color.Red;
                reduceMessage = " (Reduce to " + Information.MaximumNumberOfChannels.ToString() + ")";
                if (!localErrors.Contains(INVALID_CONFIGURATION))
                    localErrors.Add(INVALID_CONFIGURATION);
                UpdateErrors(Errors);
            }
            else
            {
                localErrors.Remove(INVALID_CONFIGURATION);
                UpdateErrors(Errors);
                NumSelChansLabel.ForeColor = DefaultForeColor;
            }
            NumSelChansLabel.Text = Configuration.ChannelIds.Count().ToString() + reduceMessage;
        }



        void TriggerConfigurationChanged()
        {
            // Over-limit configurations are not raised, matching INVALID_CONFIGURATION, though the
            // form's own ChannelIds still holds the excess selection.
            if (Configuration.ChannelIds.Count <= Information.MaximumNumberOfChannels)
                OnConfigurationChanged(Configuration);
        }
        public void ShowMessage(string text, string caption)
        {
            MessageBox.Show(text, caption);
        }

        #region UI Callbacks
        void TabControl_IndexChanged(object sender, EventArgs e)
        {
            // Selecting a tab requests fresh data for it: index 0 is the Configure page and 1 the
            // Manage Logs page.
            switch (TabControl.SelectedIndex)
            {
                case 0://Configuration
                    OnConfigurationNeeded();
                    break;
                case 1://Logs
                    OnLogsNeeded();
                    break;
                default:
                    break;
            }
        }
        void ToggleLoggingButton_Click(object sender, EventArgs e)
        {
            OnToggleLogging();
        }
        void DownloadButton_Click(object sender, EventArgs e)
        {
            // While a download runs, the same button acts as Cancel, as shown by the caption set
            // in UpdateDownloadingStatus.
            if (isDownloading)
            {
                OnCancelDownload();
                return;
            }
            if (logList.SelectedItems.Count > 0)
            {
                List<Tuple<ushort, string>> ids = new List<Tuple<ushort, string>>();
                // A single log gets a save dialog with a suggested name. Several logs get a folder
                // picker, and each file is named from its timestamp (year, two-digit day, unpadded
                // month, hour, minute) and id with a .csv extension. A cancelled dialog or a
                // selection without LogModel items leaves ids empty, so no event is raised.
                if (logList.SelectedItems.Count == 1)
                {
                    if (logList.SelectedItem is LogModel log)
                    {
                        SaveFileDialog dialog = new SaveFileDialog();
                        dialog.Title = "Save log to file";
                        dialog.FileName = $"OnBoardLog_{log.Timestamp.ToString("yyyy_dd_M_HH_mm")}_No{log.Id}";
                        dialog.Filter = "Comma Separated Value | *.csv";
                        DialogResult result = dialog.ShowDialog();
                        if (!string.IsNullOrEmpty(dialog.FileName) && result == DialogResult.OK)
                        {
                            Tuple<ushort, string> tuple = new Tuple<ushort, string>((ushort)log.Id, dialog.FileName);
                            ids.Add(tuple);
                        }
                    }
                }
                else if (logList.SelectedItems.Count > 1)
                {
                    FolderBrowserDialog dialog = new FolderBrowserDialog();
                    dialog.Description = "Select log save folder";
                    dialog.ShowNewFolderButton = true;
                    DialogResult result = dialog.ShowDialog();
                    if (!string.IsNullOrEmpty(dialog.SelectedPath) && result == DialogResult.OK)
                    {
                        foreach (object item in logList.SelectedItems)
                        {
                            if (item is LogModel log)
                            {
                                string path = System.IO.Path.Combine(dialog.SelectedPath, $"OnBoardLog_{log.Timestamp.ToString("yyyy_dd_M_HH_mm")}_No{log.Id}.csv");
                                Tuple<ushort, string> tuple = new Tuple<ushort, string>((ushort)log.Id, path);
                                ids.Add(tuple);
                            }
                        }
                    }
                }
                if (ids.Count > 0)
                {
                    OnDownloadLog(ids);
                }
            }
        }
        void EraseButton_Click(object sender, EventArgs e)
        {
            // Collects the ids of every selected log, not just the one at SelectedIndex.
            if (logList.SelectedIndex >= 0)
            {
                List<ushort> ids = new List<ushort>();
                foreach (object item in logList.SelectedItems)
                {
                    if (item is LogModel logModel)
                    {
                        ids.Add((ushort)logModel.Id);
                    }

                }
                if (ids.Count > 0)
                {
                    OnEraseLog(ids);
                }
            }
        }

        void FormatButton_Click(object sender, EventArgs e)
        {
            OnFormatMemory();
        }
        #endregion
        void LogList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With MultiExtended selection, SelectedIndex is -1 only when nothing is selected.
            if (logList.SelectedIndex == -1)
            {
                downloadButton.Enabled = false;
                eraseButton.Enabled = false;
            }
            else
            {
                downloadButton.Enabled = true;
                eraseButton.Enabled = true;
            }
        }

        public void DownloadProgress(long progress, long total)
        {
            // Only schedules the work; the controls are updated by UI_DownloadProgress on the
            // dispatcher.
            TaskDispatcher.ScheduleAction(UI_DownloadProgress, progress, total);
        }
        void UI_DownloadProgress(long progress, long total)
        {
            // The form can be disposed between scheduling and running, so controls are not touched
            // after that.
            if (!IsDisposed)
            {
                if (IsDownloading)
                {
                    // Multiplying in long before dividing keeps integer precision: 512 of 2048
                    // gives 51200 / 2048 = 25 percent.
                    progressBar.Value = (int)(progress * 100L / total);
                }
                if (progress != total)
                {
                    downloadStatusLabel.Text = $"Downloaded {progress}\\{total}";
                }
                else
                {
                    downloadStatusLabel.Text = $"Download Complete!";
                }
            }
        }
        public void DownloadTimeout()
        {
            TaskDispatcher.ScheduleAction(UI_DownloadTimeout);
        }
        public void UI_DownloadTimeout()
        {
            MessageBox.Show("Data log download timed-out.");
        }
        #region view events
        public event EventHandler<DataLoggingConfiguration> DataLoggingConfigurationChanged;
        public event EventHandler<bool> ToggleLogging;
        public event EventHandler ConfigurationNeeded;
        public event EventHandler LogsNeeded;
        public event EventHandler FormatMemory;
        public event EventHandler<List<ushort>> EraseLogs;
        public event EventHandler<List<Tuple<ushort, string>>> DownloadLog;
        public event EventHandler CancelDownload;

        protected void OnConfigurationChanged(DataLoggingConfiguration configuration)
        {
            this.InvokeSafe(DataLoggingConfigurationChanged, this, configuration);
        }
        protected void OnConfigurationNeeded()
        {
            this.InvokeSafe(ConfigurationNeeded, this, EventArgs.Empty);
        }
        protected void OnLogsNeeded()
        {
            this.InvokeSafe(LogsNeeded, this, EventArgs.Empty);
        }
        protected void OnEraseLog(List<ushort> logIds)
        {
            this.InvokeSafe(EraseLogs, this, logIds);
        }
        protected void OnDownloadLog(List<Tuple<ushort, string>> ids)
        {
            // Handlers receive a copy, so they do not share the list built by the click handler.
            this.InvokeSafe(DownloadLog, this, new List<Tuple<ushort, string>>(ids));
        }
        protected void OnCancelDownload()
        {
            this.InvokeSafe(CancelDownload, this, EventArgs.Empty);
        }
        protected void OnToggleLogging()
        {
            // True asks to start logging: it is true for any status other than logging, so an idle
            // status sends true and a logging status sends false.
            this.InvokeSafe(ToggleLogging, this, !(status == ECU_DL_STATUS_LOGGING));
        }
        protected void OnFormatMemory()
        {
            this.InvokeSafe(FormatMemory, this, EventArgs.Empty);
        }

        #endregion view events

        void doClose()
        {
            // A running download needs confirmation; answering No keeps the form open.
            if (IsDownloading)
            {
                if (MessageBox.Show("There is a download in progress would you like to cancel and close?", "Cancel Download", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
                    Close();
            }
            else
            {
                Close();
            }
        }

        void closeButton_Click(object sender, EventArgs e)
        {
            doClose();
        }

        private void OnBoardDataLoggingForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is enabled in the designer, so the form sees Escape before the focused
            // control; Handled stops further processing of the key.
            if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                doClose();
            }
        }
    }
}
