namespace FENLAVIK.UI.Forms.Help.Resources
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using FENLAVIK.ExtensionMethods.UI;
    using FENLAVIK.UI.Component.TreeView;
    using FENLAVIK.UI.Dispatcher;
    using FENLAVIK.UI.Forms.MessageBoxes;
    using FENLAVIK.UI.Views.Help.Resources;
    using FENLAVIK.UI.Views.MessageBoxes;
    using FENLAVIK.UI.Views.TreeView;
    using FENLAVIK.Util.Log;
    using AdvancedWizardControl.EventArguments;
    using AdvancedWizardControl.Wizard;
    using AdvancedWizardControl.WizardPages;
    using System;

    public partial class ResourcesControl : UserControl, IResourcesView, ITreeViewView, IMessageBoxDialog, IDownloadProgressView
    {
        private static ILogger Logger = LogRepository.Instance["Core"];
        private static TaskDispatcher TaskDispatcher = TaskDispatcherRegistry.INSTANCE.GetHighSpeedDispatcher();
        private AdvancedWizard resourcesWizard;
        private AdvancedWizardPage resourcesCategoryPage;
        private AdvancedWizardPage resourcesSelectPage;
        private TreeViewControl treeViewControl;
        private ListBox listBox;
        private AdvancedWizardPage resourcesDownloadPage;
        private Panel downloadPanel;
        private Label totalItemsLabel;
        private Label currentItemLabel;
        private ProgressBar currentItemProgressBar;
        private ProgressBar totalItemsProgressBar;
        private Label downloadFinishedLabel;
        private CheckBox showNewerVersionsCheckBox;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Gets the selected category.
        /// </summary>
        /// <value>
        /// The selected category.
        /// </value>
        public ResourceCategory SelectedCategory => this.listBox.SelectedItem as ResourceCategory;

        /// <inheritdoc />
        event System.EventHandler IResourcesView.Load
        {
            add => this.Load += value;
            remove => this.Load -= value;
        }

        /// <inheritdoc />
        public event System.EventHandler<IResourcesViewPageEvent> Next;

        /// <inheritdoc />
        public event System.EventHandler<IResourcesViewPageEvent> Back;

        /// <inheritdoc />
        public event System.EventHandler Finish;

        /// <inheritdoc />
        public event System.EventHandler Cancel;

        /// <inheritdoc />
        public event System.EventHandler<bool> NewerVersionsChecked;

        /// <inheritdoc />
        public bool NewerVersions => this.showNewerVersionsCheckBox.Checked;

        /// <inheritdoc />
        public int CurrentPageIndex => this.resourcesWizard.WizardPages.IndexOf(this.resourcesWizard.CurrentPage);

        /// <inheritdoc />
        public bool CheckBoxes
        {
            get => this.treeViewControl.CheckBoxes;
            set => this.treeViewControl.CheckBoxes = value;
        }

        /// <inheritdoc />
        public bool SearchTextVisible
        {
            get => this.treeViewControl.SearchTextVisible;
            set => this.treeViewControl.SearchTextVisible = value;
        }

        /// <inheritdoc />
        public string SearchText
        {
            get => this.treeViewControl.SearchText;
            set => this.treeViewControl.SearchText = value;
        }

        /// <inheritdoc />
        public event System.EventHandler<string> SearchTextChanged
        {
            add => this.treeViewControl.SearchTextChanged += value;
            remove => this.treeViewControl.SearchTextChanged -= value;
        }

        private ControlMessageBoxDialog MessageBoxDialog { get; set; }

        /// <inheritdoc />
        public ResourcesControl()
        {
            this.InitializeComponent();
            this.MessageBoxDialog = new ControlMessageBoxDialog(this);
            this.resourcesWizard.Cancel += this.ResourcesWizard_Cancel;
            this.resourcesWizard.Next += this.ResourcesWizard_Next;
            this.resourcesWizard.Back += this.ResourcesWizard_Back;
            this.resourcesWizard.Finish += this.ResourcesWizard_Finish;
            this.downloadFinishedLabel.Visible = false;
            this.showNewerVersionsCheckBox.Checked = true;
            this.treeViewControl.TreeView.CheckBoxes = true;
        }

        /// <inheritdoc />
        public void RemovePage(int index) => this.InvokeIfRequired(() =>
        {
            switch (index)
            {
                case 0:
                    this.resourcesWizard.WizardPages.Remove(this.resourcesCategoryPage);
                    break;
                case 1:
                    this.resourcesWizard.WizardPages.Remove(this.resourcesSelectPage);
                    break;
                case 2:
                    this.resourcesWizard.WizardPages.Remove(this.resourcesDownloadPage);
                    break;
            }
        });

        private void ResourcesWizard_Finish(object sender, System.EventArgs e)
        {
            try
            {
                this.Finish?.Invoke(this, e);
            }
            catch (System.Exception ex)
            {
                Logger.LogError("ResourcesControl:ResourcesWizard_Finish:" + ex);
            }
        }

        private void ResourcesWizard_Back(object sender, WizardEventArgs e)
        {
            ResourcesViewPageEvent eventArgs = new ResourcesViewPageEvent(e.CurrentPageIndex, e.NextPageIndex, e.AllowPageChange);
            try
            {
                this.Back?.Invoke(this, eventArgs);
            }
            catch (System.Exception ex)
            {
                Logger.LogError("ResourcesControl:ResourcesWizard_Back:" + ex);
            }
            finally
            {
                e.AllowPageChange = eventArgs.AllowPageChange;
                e.NextPageIndex = eventArgs.NextPageIndex;
            }
        }

        private void ResourcesWizard_Next(object sender, WizardEventArgs e)
        {
            ResourcesViewPageEvent eventArgs = new ResourcesViewPageEvent(e.CurrentPageIndex, e.NextPageIndex, e.AllowPageChange);
            try
            {
                this.Next?.Invoke(this, eventArgs);
            }
            catch (System.Exception ex)
            {
                Logger.LogError("ResourcesControl:ResourcesWizard_Next:" + ex);
            }
            finally
            {
                e.AllowPageChange = eventArgs.AllowPageChange;
                e.NextPageIndex = eventArgs.NextPageIndex;
            }
        }

        private void ResourcesWizard_Cancel(object sender, System.EventArgs e)
        {
            try
            {
                this.Cancel?.Invoke(this, e);
            }
            catch (System.Exception ex)
            {
                Logger.LogError("ResourcesControl:ResourcesWizard_Cancel:" + ex);
            }
        }

        /// <inheritdoc />
        public void SetCategories(ResourceCategory[] resources) => this.InvokeIfRequired(() =>
        {
            this.listBox.Items.Clear();
            if (resources != null && resources.Length > 0)
            {
                this.listBox.Items.AddRange(resources);
                this.listBox.SelectedItem = resources[0];
            }
        });

        /// <inheritdoc />
        public void SetSelectedCategory(ResourceCategory category) => this.InvokeIfRequired(() => this.listBox.SelectedItem = category);

        /// <inheritdoc />
        public void BeginUpdate() => this.treeViewControl.BeginUpdate();

        /// <inheritdoc />
        public void EndUpdate() => this.treeViewControl.EndUpdate();

        /// <inheritdoc />
        public void ClearNodes() => this.treeViewControl.ClearNodes();

        /// <inheritdoc />
        public ITreeNode<T> AddNode<T>(T data, string text) where T : class => this.treeViewControl.AddNode(data, text);

        /// <inheritdoc />
        public ITreeNode<T> AddNode<T>(T data, string text, int image, int selectedImage) where T : class => this.treeViewControl.AddNode(data, text, image, selectedImage);

        /// <inheritdoc />
        public void Filter(System.Func<TreeNode, bool> filter) => this.treeViewControl.Filter(filter);

        /// <inheritdoc />
        public void Filter() => this.treeViewControl.Filter();

        private void UI_ReportTotalProgress(int progress, int total)
        {
            if (progress != total)
            {
                this.downloadFinishedLabel.Visible = false;
            }
            else
            {
                this.downloadFinishedLabel.Visible = true;
            }

            this.totalItemsProgressBar.Maximum = total;
            this.totalItemsProgressBar.Value = progress;
        }

        /// <inheritdoc />
        public void ReportTotalProgress(int progress, int total) => TaskDispatcher.ScheduleAction<int, int>(this.UI_ReportTotalProgress, progress, total);

        private void UI_ReportFileProgress(int progress, int total)
        {
            this.currentItemProgressBar.Maximum = total;
            this.currentItemProgressBar.Value = progress;
        }

        /// <inheritdoc />
        public void ReportFileProgress(int progress, int total) => TaskDispatcher.ScheduleAction<int, int>(this.UI_ReportFileProgress, progress, total);

        /// <inheritdoc />
        public void NextPage() => this.InvokeIfRequired(() => this.resourcesWizard.ClickNext());

        /// <inheritdoc />
        public void CloseForm() => TaskDispatcher.ExecuteAction(() =>
        {
            if (this.ParentForm != null)
            {
                this.ParentForm.Close();
            }
        });

        /// <inheritdoc />
        public System.Windows.Forms.DialogResult ShowMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon) => this.MessageBoxDialog.ShowMessageBox(text, title, buttons, icon);

        /// <inheritdoc />
        public System.Windows.Forms.DialogResult ShowQuestion(string text, string title, bool cancelable = false) => this.MessageBoxDialog.ShowQuestion(text, title, cancelable);

        /// <inheritdoc />
        public System.Windows.Forms.DialogResult ShowQuestionWithWarning(string text, string title, bool cancelable = false) => this.MessageBoxDialog.ShowQuestionWithWarning(text, title, cancelable);

        /// <inheritdoc />
        public System.Windows.Forms.DialogResult ShowQuestionWithStop(string text, string title, bool cancelable = false) => this.MessageBoxDialog.ShowQuestionWithStop(text, title, cancelable);

        /// <inheritdoc />
        public System.Windows.Forms.DialogResult ShowError(string text, string title) => this.MessageBoxDialog.ShowError(text, title);

        /// <inheritdoc />
        public System.Windows.Forms.DialogResult ShowInformation(string text, string title) => this.MessageBoxDialog.ShowInformation(text, title);

        /// <inheritdoc />
        public void DisplayMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon) => this.MessageBoxDialog.DisplayMessageBox(text, title, buttons, icon);

        /// <inheritdoc />
        public void DisplayQuestion(string text, string title) => this.MessageBoxDialog.DisplayQuestion(text, title);

        /// <inheritdoc />
        public void DisplayError(string text, string title) => this.MessageBoxDialog.DisplayError(text, title);

        /// <inheritdoc />
        public void DisplayInformation(string text, string title) => this.MessageBoxDialog.DisplayInformation(text, title);

        /// <summary>
        /// The showNewerVersionsCheckBox control's CheckedChanged event handler.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void showNewerVersionsCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                this.NewerVersionsChecked?.Invoke(this, this.showNewerVersionsCheckBox.Checked);
            }
            catch (System.Exception ex)
            {
                Logger.LogError("ResourcesControl:showNewerVersionsCheckBox_CheckedChanged:" + ex);
            }
        }

        /// <inheritdoc />
        public string SaveFileDialog() => this.MessageBoxDialog.SaveFileDialog();

        /// <inheritdoc />
        public string SaveFileDialog(string filter, int filterIndex) => this.MessageBoxDialog.SaveFileDialog(filter, filterIndex);

        /// <inheritdoc />
        public string SaveFileDialog(string path, string filter, int filterIndex) => this.MessageBoxDialog.SaveFileDialog(path, filter, filterIndex);

        /// <inheritdoc />
        public string OpenFileDialog() => this.MessageBoxDialog.OpenFileDialog();

        /// <inheritdoc />
        public string OpenFileDialog(string filter, int filterIndex) => this.MessageBoxDialog.OpenFileDialog(filter, filterIndex);

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResourcesControl));
            this.resourcesWizard = new AdvancedWizardControl.Wizard.AdvancedWizard();
            this.resourcesCategoryPage = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
            this.listBox = new System.Windows.Forms.ListBox();
            this.resourcesSelectPage = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
            this.showNewerVersionsCheckBox = new System.Windows.Forms.CheckBox();
            this.resourcesDownloadPage = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
            this.downloadPanel = new System.Windows.Forms.Panel();
            this.downloadFinishedLabel = new System.Windows.Forms.Label();
            this.currentItemProgressBar = new System.Windows.Forms.ProgressBar();
            this.totalItemsProgressBar = new System.Windows.Forms.ProgressBar();
            this.currentItemLabel = new System.Windows.Forms.Label();
            this.totalItemsLabel = new System.Windows.Forms.Label();
            this.treeViewControl = new FENLAVIK.UI.Component.TreeView.TreeViewControl();
            this.resourcesWizard.SuspendLayout();
            this.resourcesCategoryPage.SuspendLayout();
            this.resourcesSelectPage.SuspendLayout();
            this.resourcesDownloadPage.SuspendLayout();
            this.downloadPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // resourcesWizard
            // 
            this.resourcesWizard.BackButtonEnabled = false;
            this.resourcesWizard.BackButtonText = "< Back";
            this.resourcesWizard.ButtonLayout = default(AdvancedWizardControl.Enums.ButtonLayoutKind);
            this.resourcesWizard.ButtonsVisible = true;
            this.resourcesWizard.CancelButton = false;
            this.resourcesWizard.CancelButtonText = "&Cancel";
            this.resourcesWizard.Controls.Add(this.resourcesCategoryPage);
            this.resourcesWizard.Controls.Add(this.resourcesSelectPage);
            this.resourcesWizard.Controls.Add(this.resourcesDownloadPage);
            this.resourcesWizard.CurrentPageIsFinishPage = false;
            this.resourcesWizard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resourcesWizard.FinishButton = false;
            this.resourcesWizard.FinishButtonEnabled = true;
            this.resourcesWizard.FinishButtonText = "&Finish";
            this.resourcesWizard.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.resourcesWizard.HelpButton = false;
            this.resourcesWizard.HelpButtonText = "&Help";
            this.resourcesWizard.Location = new System.Drawing.Point(0, 0);
            this.resourcesWizard.Name = "resourcesWizard";
            this.resourcesWizard.NextButtonEnabled = true;
            this.resourcesWizard.NextButtonText = "&Next";
            this.resourcesWizard.ProcessKeys = true;
            this.resourcesWizard.Size = new System.Drawing.Size(400, 400);
            this.resourcesWizard.TabIndex = 0;
            this.resourcesWizard.TouchScreen = false;
            this.resourcesWizard.WizardPages.Add(this.resourcesCategoryPage);
            this.resourcesWizard.WizardPages.Add(this.resourcesSelectPage);
            this.resourcesWizard.WizardPages.Add(this.resourcesDownloadPage);
            // 
            // resourcesCategoryPage
            // 
            this.resourcesCategoryPage.Controls.Add(this.listBox);
            this.resourcesCategoryPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resourcesCategoryPage.Header = true;
            this.resourcesCategoryPage.HeaderBackgroundColor = System.Drawing.Color.White;
            this.resourcesCategoryPage.HeaderFont = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.resourcesCategoryPage.HeaderImage = ((System.Drawing.Image)(resources.GetObject("resourcesCategoryPage.HeaderImage")));
            this.resourcesCategoryPage.HeaderImageVisible = true;
            this.resourcesCategoryPage.HeaderTitle = "Select category";
            this.resourcesCategoryPage.Location = new System.Drawing.Point(0, 0);
            this.resourcesCategoryPage.Name = "resourcesCategoryPage";
            this.resourcesCategoryPage.PreviousPage = 0;
            this.resourcesCategoryPage.Size = new System.Drawing.Size(400, 360);
            this.resourcesCategoryPage.SubTitle = "Select a resource category type";
            this.resourcesCategoryPage.SubTitleFont = new System.Drawing.Font("Tahoma", 8F);
            this.resourcesCategoryPage.TabIndex = 1;
            // 
            // listBox
            // 
            this.listBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.listBox.FormattingEnabled = true;
            this.listBox.Location = new System.Drawing.Point(0, 70);
            this.listBox.Name = "listBox";
            this.listBox.Size = new System.Drawing.Size(400, 225);
            this.listBox.TabIndex = 1;
            // 
            // resourcesSelectPage
            // 
            this.resourcesSelectPage.Controls.Add(this.showNewerVersionsCheckBox);
            this.resourcesSelectPage.Controls.Add(this.treeViewControl);
            this.resourcesSelectPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resourcesSelectPage.Header = true;
            this.resourcesSelectPage.HeaderBackgroundColor = System.Drawing.Color.White;
            this.resourcesSelectPage.HeaderFont = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.resourcesSelectPage.HeaderImage = ((System.Drawing.Image)(resources.GetObject("resourcesSelectPage.HeaderImage")));
            this.resourcesSelectPage.HeaderImageVisible = true;
            this.resourcesSelectPage.HeaderTitle = "Select resources to update";
            this.resourcesSelectPage.Location = new System.Drawing.Point(0, 0);
            this.resourcesSelectPage.Name = "resourcesSelectPage";
            this.resourcesSelectPage.PreviousPage = 0;
            this.resourcesSelectPage.Size = new System.Drawing.Size(400, 360);
            this.resourcesSelectPage.SubTitle = "Select resources";
            this.resourcesSelectPage.SubTitleFont = new System.Drawing.Font("Tahoma", 8F);
            this.resourcesSelectPage.TabIndex = 2;
            // 
            // showNewerVersionsCheckBox
            // 
            this.showNewerVersionsCheckBox.AutoSize = true;
            this.showNewerVersionsCheckBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.showNewerVersionsCheckBox.Location = new System.Drawing.Point(0, 341);
            this.showNewerVersionsCheckBox.Name = "showNewerVersionsCheckBox";
            this.showNewerVersionsCheckBox.Padding = new System.Windows.Forms.Padding(3, 2, 0, 0);
            this.showNewerVersionsCheckBox.Size = new System.Drawing.Size(400, 19);
            this.showNewerVersionsCheckBox.TabIndex = 2;
            this.showNewerVersionsCheckBox.Text = "Show only newer versions";
            this.showNewerVersionsCheckBox.UseVisualStyleBackColor = true;
            this.showNewerVersionsCheckBox.CheckedChanged += new System.EventHandler(this.showNewerVersionsCheckBox_CheckedChanged);
            // 
            // resourcesDownloadPage
            // 
            this.resourcesDownloadPage.Controls.Add(this.downloadPanel);
            this.resourcesDownloadPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resourcesDownloadPage.Header = true;
            this.resourcesDownloadPage.HeaderBackgroundColor = System.Drawing.Color.White;
            this.resourcesDownloadPage.HeaderFont = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.resourcesDownloadPage.HeaderImage = ((System.Drawing.Image)(resources.GetObject("resourcesDownloadPage.HeaderImage")));
            this.resourcesDownloadPage.HeaderImageVisible = true;
            this.resourcesDownloadPage.HeaderTitle = "Download Progress";
            this.resourcesDownloadPage.Location = new System.Drawing.Point(0, 0);
            this.resourcesDownloadPage.Name = "resourcesDownloadPage";
            this.resourcesDownloadPage.PreviousPage = 1;
            this.resourcesDownloadPage.Size = new System.Drawing.Size(400, 360);
            this.resourcesDownloadPage.SubTitle = "Please wait for download to finish";
            this.resourcesDownloadPage.SubTitleFont = new System.Drawing.Font("Tahoma", 8F);
            this.resourcesDownloadPage.TabIndex = 3;
            // 
            // downloadPanel
            // 
            this.downloadPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.downloadPanel.Controls.Add(this.downloadFinishedLabel);
            this.downloadPanel.Controls.Add(this.currentItemProgressBar);
            this.downloadPanel.Controls.Add(this.totalItemsProgressBar);
            this.downloadPanel.Controls.Add(this.currentItemLabel);
            this.downloadPanel.Controls.Add(this.totalItemsLabel);
            this.downloadPanel.Location = new System.Drawing.Point(0, 70);
            this.downloadPanel.Name = "downloadPanel";
            this.downloadPanel.Size = new System.Drawing.Size(400, 287);
            this.downloadPanel.TabIndex = 1;
            // 
            // downloadFinishedLabel
            // 
            this.downloadFinishedLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.downloadFinishedLabel.AutoSize = true;
            this.downloadFinishedLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.downloadFinishedLabel.ForeColor = System.Drawing.Color.Green;
            this.downloadFinishedLabel.Location = new System.Drawing.Point(122, 141);
            this.downloadFinishedLabel.Name = "downloadFinishedLabel";
            this.downloadFinishedLabel.Size = new System.Drawing.Size(131, 16);
            this.downloadFinishedLabel.TabIndex = 4;
            this.downloadFinishedLabel.Text = "Download Finished!";
            // 
            // currentItemProgressBar
            // 
            this.currentItemProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.currentItemProgressBar.Location = new System.Drawing.Point(27, 103);
            this.currentItemProgressBar.Name = "currentItemProgressBar";
            this.currentItemProgressBar.Size = new System.Drawing.Size(348, 23);
            this.currentItemProgressBar.TabIndex = 3;
            // 
            // totalItemsProgressBar
            // 
            this.totalItemsProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.totalItemsProgressBar.Location = new System.Drawing.Point(27, 41);
            this.totalItemsProgressBar.Name = "totalItemsProgressBar";
            this.totalItemsProgressBar.Size = new System.Drawing.Size(348, 23);
            this.totalItemsProgressBar.TabIndex = 2;
            // 
            // currentItemLabel
            // 
            this.currentItemLabel.AutoSize = true;
            this.currentItemLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.currentItemLabel.Location = new System.Drawing.Point(24, 84);
            this.currentItemLabel.Name = "currentItemLabel";
            this.currentItemLabel.Size = new System.Drawing.Size(92, 16);
            this.currentItemLabel.TabIndex = 1;
            this.currentItemLabel.Text = "Current Item";
            // 
            // totalItemsLabel
            // 
            this.totalItemsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.totalItemsLabel.AutoSize = true;
            this.totalItemsLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.totalItemsLabel.Location = new System.Drawing.Point(24, 22);
            this.totalItemsLabel.Name = "totalItemsLabel";
            this.totalItemsLabel.Size = new System.Drawing.Size(81, 16);
            this.totalItemsLabel.TabIndex = 0;
            this.totalItemsLabel.Text = "Total Items";
            // 
            // treeViewControl
            // 
            this.treeViewControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewControl.Location = new System.Drawing.Point(0, 70);
            this.treeViewControl.Name = "treeViewControl";
            this.treeViewControl.SearchText = "Type here to search ...";
            this.treeViewControl.Size = new System.Drawing.Size(400, 265);
            this.treeViewControl.TabIndex = 1;
            // 
            // ResourcesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.resourcesWizard);
            this.Name = "ResourcesControl";
            this.Size = new System.Drawing.Size(400, 400);
            this.resourcesWizard.ResumeLayout(false);
            this.resourcesCategoryPage.ResumeLayout(false);
            this.resourcesSelectPage.ResumeLayout(false);
            this.resourcesSelectPage.PerformLayout();
            this.resourcesDownloadPage.ResumeLayout(false);
            this.downloadPanel.ResumeLayout(false);
            this.downloadPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
