/*
 * Shows a modal dialog that lists downloadable releases and downloads the installer for the one
 * the user ticks. The constructor styles the controls and builds the grid, then creates an
 * UpdateController with this form as its view. The controller reports back through SetUpdates,
 * SetProgress, ShowErrorDialog, ShowDialog, ShowBetaVersions and CloseForm, and each one moves
 * onto the UI thread with Invoke when needed. SetUpdates sorts the releases newest first and keeps
 * them, and RefreshUpdatesList rebuilds the grid rows from that list, filtered by the saved beta
 * setting. The form switches between a label and progress bar while waiting or downloading, and
 * the grid and buttons once a list arrives.
 */
using FENLAVIK.Properties;
using FENLAVIK.UI.Controllers.Help.Update;
using FENLAVIK.UI.Views.Help.Update;
using FENLAVIK.Xml.Model.Net.Update;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Help.Update
{
    public class UpdateForm : Form, IUpdateView
    {
        /// <summary>
        /// Set only by the constructor, which receives this form as the view.
        /// </summary>
        public IUpdateController UpdateController { get; private set; }
        /// <summary>
        /// Row whose check box cell the user clicked last, or null after each list rebuild; the
        /// click handler uses it to keep only one row ticked, and OkButtonClick reads the chosen
        /// release from its Tag.
        /// </summary>
        private DataGridViewRow lastItemChecked = null;
        /// <summary>
        /// Version of the running assembly, shown in labelVersion and compared with the selected
        /// release.
        /// </summary>
        private Version currentVersion { get; set; }
        /// <summary>
        /// Last non-null, already sorted list from SetUpdates; RefreshUpdatesList rebuilds rows
        /// from it, so toggling beta needs no new download.
        /// </summary>
        private Updates Updates { get; set; }

        public static void ShowUpdateDialog()
        {
            var dialog = new UpdateForm();
            dialog.ShowDialog();
        }

        public UpdateForm()
        {
            // Must run before InitializeGridView, which adds columns to the grid created here.
            InitializeComponent();
            InitializeGridView();

            // Make Form center on parent
            StartPosition = FormStartPosition.CenterParent;

            BackColor = Theme.ApplicationBackColour;

            checkBoxShowBeta.ForeColor = Color.White;

            currentVersion = typeof(UpdateForm).Assembly.GetName().Version;
            labelVersion.Text = Strings.UpdateCurrentVersion + currentVersion.ToString();
            labelVersion.ForeColor = Color.White;

            // The button, grid and beta box stay hidden until _SetUpdates shows the list view.
            okButton.Visible = false;
            okButton.Text = Strings.UpdateButtonInstall;
            okButton.Click += OkButtonClick;

            labelInfo.Text = Strings.UpdateConnectionText;
            labelInfo.ForeColor = Color.White;

            // MouseClick rather than CheckedChanged, so the Checked assignments here, in the
            // handler and in _ShowBetaVersions do not re-enter the handler.
            checkBoxShowBeta.MouseClick += CheckBoxShowBetaClick;
            checkBoxShowBeta.Checked = Properties.Settings.Default.EnableBetaTest;
            checkBoxShowBeta.Visible = false;

            // _SetProgress reports a percentage, so the bar runs from 0 to 100.
            progressBar.Maximum = 100;

            // Mono's InvokeRequired is false until the handle exists, so an early answer would
            // build the list's controls on the download thread, where they never paint.
            if (Type.GetType("Mono.Runtime") != null) CreateHandle();
            // Created last, after every control is set up, because an answer from it drives the
            // controls above.
            UpdateController = new UpdateController(this);
        }

        /// <summary>
        /// Decides from the saved setting, not from the box's clicked state: if beta was on it
        /// turns it off; otherwise it asks for confirmation and turns it on only on Yes. Every path
        /// saves the setting before rebuilding the list.
        /// </summary>
        private void CheckBoxShowBetaClick(Object sender, EventArgs e)
        {
            // The click has already toggled the box, so it is cleared first and checked again only
            // once beta is confirmed.
            checkBoxShowBeta.Checked = false;
            if (Properties.Settings.Default.EnableBetaTest)
            {
                Properties.Settings.Default.EnableBetaTest = false;
                Properties.Settings.Default.Save();
                RefreshUpdatesList();
                return;
            }
            if (MessageBox.Show(
                    Strings.BetaTestConfirmation, Strings.BetaTestConfirmationTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                checkBoxShowBeta.Checked = true;
                Properties.Settings.Default.EnableBetaTest = true;
                Properties.Settings.Default.Save();
                RefreshUpdatesList();
                return;
            }
            checkBoxShowBeta.Checked = false;
        }

        private void OkButtonClick(Object sender, EventArgs e)
        {
            ReleaseApplication update = null;
            if (lastItemChecked != null && Convert.ToBoolean(lastItemChecked.Cells[0].Value))
            {
                update = (ReleaseApplication)lastItemChecked.Tag;
                // The release's Version string must parse as a System.Version, or this constructor
                // throws.
                Version updateVersion = new Version(update.Version);

                // Unset build and revision parts count as lower than zero, so a release listed as
                // 2.1 compares lower than a running 2.1.0.0.
                int versionCompare = updateVersion.CompareTo(currentVersion);
                bool askUpdate = false;
                if (versionCompare < 0)
                {
                    if (MessageBox.Show(Strings.UpdateSelectOlderVersionText,
                        Strings.UpdateSelectOlderVersionTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        askUpdate = true;
                    }
                }
                else if (versionCompare == 0)
                {
                    MessageBox.Show(Strings.UpdateSelectCurrentVersionText,
                        Strings.UpdateSelectCurrentVersionTitle, MessageBoxButtons.OK);
                }
                else
                {
                    askUpdate = true;
                }

                if (askUpdate)
                {
                    DoUpdate(update);
                }
            }
            else
            {
                MessageBox.Show(Strings.UpdateSelectVersionText,
                    Strings.UpdateSelectVersionTitle, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Column order is fixed: 0 is the check box, 1 the name, 2 the version, 3 the
        /// release-notes button; the click handler uses indexes 0 and 3 and RefreshUpdatesList adds
        /// cell values in this order.
        /// </summary>
        private void InitializeGridView()
        {
            dataGridView.Name = "VersionsDataGridView";
            dataGridView.ColumnHeadersDefaultCellStyle.BackColor = Theme.ApplicationBackColour;
            dataGridView.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            dataGridView.BackgroundColor = Theme.ApplicationBackColour;
            dataGridView.GridColor = Theme.ApplicationBackColour;

            dataGridView.AutoSize = false;
            dataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            dataGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
            dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dataGridView.CellBorderStyle = DataGridViewCellBorderStyle.Single;
            dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView.RowHeadersVisible = false;
            DataGridViewCheckBoxColumn checkBoxColumn = new DataGridViewCheckBoxColumn();
            checkBoxColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            checkBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            checkBoxColumn.FlatStyle = FlatStyle.Standard;
            checkBoxColumn.CellTemplate = new DataGridViewCheckBoxCell();
            checkBoxColumn.ReadOnly = false;
            checkBoxColumn.TrueValue = true;
            checkBoxColumn.FalseValue = false;
            dataGridView.Columns.Add(checkBoxColumn);
            // The designer makes the grid read-only; clearing that here lets the check box column
            // be edited while the other columns stay read-only each.
            dataGridView.ReadOnly = false;
            DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn();
            nameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            nameColumn.Name = "Application Name";
            nameColumn.ReadOnly = true;
            dataGridView.Columns.Add(nameColumn);
            DataGridViewTextBoxColumn versionColumn = new DataGridViewTextBoxColumn();
            versionColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            versionColumn.Name = "Version";
            versionColumn.ReadOnly = true;
            dataGridView.Columns.Add(versionColumn);
            DataGridViewButtonColumn releaseColumn = new DataGridViewButtonColumn();
            releaseColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            releaseColumn.ReadOnly = true;
            releaseColumn.Name = Strings.UpdateReleaseNotes;
            releaseColumn.HeaderText = Strings.UpdateReleaseNotes;
            releaseColumn.Text = Strings.UpdateReleaseNotes;
            // Every button shows the same caption instead of a cell value.
            releaseColumn.UseColumnTextForButtonValue = true;
            dataGridView.Columns.Add(releaseColumn);

            dataGridView.AllowUserToOrderColumns = false;
            // Shown only once _SetUpdates receives a list.
            dataGridView.Visible = false;

            dataGridView.CellContentClick += DataGridView_CellContentClick;
            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                col.DefaultCellStyle.ForeColor = Color.White;
                col.DefaultCellStyle.BackColor = Theme.ApplicationBackColour;
            }
        }

        /// <summary>
        /// RowIndex is -1 for the header row, so both branches require a real row.
        /// </summary>
        private void DataGridView_CellContentClick(Object sender, DataGridViewCellEventArgs e)
        {
            DataGridView senderGrid = (DataGridView)sender;

            if (e.ColumnIndex == 3 && e.RowIndex >= 0)
            {
                // Turns each whitespace character other than CR and LF into one space, keeping the
                // line breaks; "a\tb" becomes "a b". Null notes become empty and then fall back to
                // the no-notes text.
                String releaseInfo = System.Text.RegularExpressions.Regex.Replace(((ReleaseApplication)dataGridView.Rows[e.RowIndex].Tag).ReleaseInfo ?? String.Empty, @"[^\S\r\n]", " ");
                if (String.IsNullOrWhiteSpace(releaseInfo))
                    releaseInfo = Strings.UpdateNoReleaseNotes;
                MessageBox.Show(releaseInfo, Strings.UpdateReleaseNotes, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                DataGridViewRow selectedRow = dataGridView.Rows[e.RowIndex];

                // Unticks the previously ticked row so that at most one release is chosen.
                if (lastItemChecked != null && lastItemChecked != selectedRow &&
                    Convert.ToBoolean(lastItemChecked.Cells[0].Value))
                {
                    lastItemChecked.Cells[0].Value = false;
                }

                // Kept even when this click unticks the row, which is why OkButtonClick checks the
                // cell value again.
                lastItemChecked = selectedRow;
            }
        }

        /// <summary>
        /// FilterIndex is 1-based, so 3 preselects the msi filter, and the default name is
        /// Name_Version. Cancel leaves the form unchanged; OK swaps to the progress view and hands
        /// the release and path to the controller.
        /// </summary>
        private void DoUpdate(ReleaseApplication update)
        {
            SaveFileDialog fileDialog = new SaveFileDialog
            {
                Title = "Select installer download location",
                Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*|Installers (*.msi)|*.msi",
                FileName = update.Name + "_" + update.Version,
                FilterIndex = 3,
                RestoreDirectory = true
            };
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                labelInfo.Text = Strings.UpdateDownloadingInstaller;

                progressBar.Value = 0;
                progressBar.Visible = true;
                labelInfo.Visible = true;
                dataGridView.Visible = false;
                okButton.Visible = false;
                checkBoxShowBeta.Visible = false;

                UpdateController.InstallUpdate(update, fileDialog.FileName);
            }
        }

        /// <summary>
        /// Switches from the waiting view to the list view. A null list shows the not-available
        /// text and leaves Updates and the rows as they were.
        /// </summary>
        private void _SetUpdates(Updates updates)
        {
            progressBar.Visible = false;
            labelInfo.Visible = false;
            dataGridView.Visible = true;
            okButton.Visible = true;
            checkBoxShowBeta.Visible = true;

            if (updates == null)
            {
                labelInfo.Text = Strings.UpdateNotAvailable;
                labelInfo.Visible = true;
                return;
            }

            // Sorts in place, newest first, by negating the comparison: 1.2, 1.10, 1.9 becomes
            // 1.10, 1.9, 1.2, comparing numbers rather than text. Each Version must parse, or
            // Parse throws.
            Array.Sort(updates.Applications, (x, y) => -Version.Parse(x.Version).CompareTo(Version.Parse(y.Version)));

            Updates = updates;
            RefreshUpdatesList();
        }

        /// <summary>
        /// May be called from a worker thread; Invoke blocks that caller until the UI thread has
        /// run the update.
        /// </summary>
        public virtual void SetUpdates(Updates updates)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { _SetUpdates(updates); }));
                return;
            }
            _SetUpdates(updates);
        }

        private void _SetProgress(long progress, long total)
        {
            // Multiplies in long before dividing: 1536 of 4096 gives 153600 / 4096 = 37. A total
            // of zero throws, and progress above total gives more than 100, which the bar rejects.
            progressBar.Value = (Int32)((progress * 100) / total);
        }

        public virtual void SetProgress(long progress, long total)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { _SetProgress(progress, total); }));
                return;
            }
            _SetProgress(progress, total);
        }

        private void _ShowErrorDialog(String title, String message)
        {
            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public virtual void ShowErrorDialog(String title, String message)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { _ShowErrorDialog(title, message); }));
                return;
            }
            _ShowErrorDialog(title, message);
        }

        /// <summary>
        /// Invoke runs synchronously, so the captured response is set before it is returned; the
        /// caller gets Yes or No.
        /// </summary>
        public virtual DialogResult ShowDialog(String title, String message)
        {
            var response = DialogResult.Cancel;
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { response = MessageBox.Show(message, title, MessageBoxButtons.YesNo); }));
            }
            else
            {
                response = MessageBox.Show(message, title, MessageBoxButtons.YesNo);
            }
            return response;
        }

        private void _CloseForm()
        {
            // Close may be asked for after the user has already closed and disposed the form.
            if (!IsDisposed)
            {
                Close();
            }
        }

        public virtual void CloseForm()
        {
            if (InvokeRequired)
            {
                // Invoke throws ObjectDisposedException once the form is disposed; that case is
                // ignored, since there is nothing left to close.
                try
                {
                    Invoke(new MethodInvoker(() => { _CloseForm(); }));
                }
                catch (ObjectDisposedException)
                {

                }
            }
            else
            {
                _CloseForm();
            }
        }

        /// <summary>
        /// Rebuilding clears the selection; each row's Tag holds its release, which the notes
        /// button and OkButtonClick read back. Beta releases are skipped unless the saved setting
        /// allows them.
        /// </summary>
        private void RefreshUpdatesList()
        {
            dataGridView.Rows.Clear();
            lastItemChecked = null;

            if (Updates == null)
                return;
            foreach (ReleaseApplication app in Updates.Applications)
            {
                if (app is BetaApplication && Properties.Settings.Default.EnableBetaTest == false)
                    continue;
                dataGridView.Rows.Add(false, app.Name, app.Version);
                dataGridView.Rows[dataGridView.Rows.Count - 1].Tag = app;
            }
        }

        /// <summary>
        /// Sets Checked in code, which raises no MouseClick, so the saved setting is unchanged and
        /// rows are still filtered by that setting rather than by show.
        /// </summary>
        private void _ShowBetaVersions(Boolean show)
        {
            checkBoxShowBeta.Checked = show;
            RefreshUpdatesList();
        }

        public virtual void ShowBetaVersions(Boolean show)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { _ShowBetaVersions(show); }));
                return;
            }
            _ShowBetaVersions(show);
        }

        /// <summary>
        /// Disposes the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateForm));
            this.labelInfo = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.okButton = new System.Windows.Forms.Button();
            this.labelVersion = new System.Windows.Forms.Label();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.checkBoxShowBeta = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // labelInfo
            // 
            this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelInfo.Location = new System.Drawing.Point(0, 0);
            this.labelInfo.Margin = new System.Windows.Forms.Padding(3);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(304, 64);
            this.labelInfo.TabIndex = 0;
            this.labelInfo.Text = "labelInfo";
            this.labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(50, 125);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(220, 23);
            this.progressBar.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.okButton.ForeColor = System.Drawing.Color.White;
            this.okButton.Location = new System.Drawing.Point(229, 258);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "Ok";
            this.okButton.UseVisualStyleBackColor = false;
            // 
            // labelVersion
            // 
            this.labelVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelVersion.Location = new System.Drawing.Point(0, 238);
            this.labelVersion.Margin = new System.Windows.Forms.Padding(3);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(304, 17);
            this.labelVersion.TabIndex = 4;
            this.labelVersion.Text = "Version";
            this.labelVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Location = new System.Drawing.Point(0, 0);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.Size = new System.Drawing.Size(304, 238);
            this.dataGridView.TabIndex = 5;
            // 
            // checkBoxShowBeta
            // 
            this.checkBoxShowBeta.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxShowBeta.Location = new System.Drawing.Point(0, 258);
            this.checkBoxShowBeta.Name = "checkBoxShowBeta";
            this.checkBoxShowBeta.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.checkBoxShowBeta.Size = new System.Drawing.Size(223, 23);
            this.checkBoxShowBeta.TabIndex = 6;
            this.checkBoxShowBeta.Text = "Show Beta Versions";
            this.checkBoxShowBeta.UseVisualStyleBackColor = true;
            // 
            // UpdateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(304, 282);
            this.Controls.Add(this.checkBoxShowBeta);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.dataGridView);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(320, 320);
            this.Name = "UpdateForm";
            this.Text = "Update";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Created and laid out by InitializeComponent, then styled and wired in the constructor.
        /// </summary>
        private Label labelInfo;
        private ProgressBar progressBar;
        private Button okButton;
        private Label labelVersion;
        private DataGridView dataGridView;
        private CheckBox checkBoxShowBeta;
    }
}
