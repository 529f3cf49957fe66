/*
 * Shows alarm settings as a delay drop-down above a grid of per-DataID warning rows, each with an
 * enable flag, min/max limits and a status. A caller fills the page with SetAvailableDelays,
 * SetDelay and SetWarningRows, and reads edits back with GetDelay and GetWarningRows; each of
 * these does its control work inside a lambda passed to InvokeIfRequired. The three buttons never
 * touch the grid themselves. They only raise EnableAllWarnings, TypicalWarnings or
 * DisableWarnings, so the grid changes only when a handler pushes new rows. Row colours come from
 * ApplyWarningRowStyle, which runs on each added row and again after every cell value change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Model.Settings.Feedbacks;
using FENLAVIK.UI.Views.Settings;

namespace FENLAVIK.UI.Component.Settings.Feedbacks
{
    public class FeedbacksSettingsPage : UserControl, IFeedbacksSettingsPage
    {
        private IContainer components;
        private Panel contentPanel;
        private TableLayoutPanel tableLayoutPanel1;
        private Label titleLabel;
        private Label label1;
        private ComboBox delayComboBox;
        private FlowLayoutPanel warningButtonsPanel;
        private Button enableAllButton;
        private Button typicalButton;
        private Button noneButton;
        private DataGridView warningsGrid;
        private DataGridViewCheckBoxColumn enabledColumn;
        private DataGridViewTextBoxColumn dataIdColumn;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn categoryColumn;
        private DataGridViewTextBoxColumn unitColumn;
        private DataGridViewTextBoxColumn minWarningColumn;
        private DataGridViewTextBoxColumn maxWarningColumn;
        /// <summary>
        /// Read-only; its text picks the row and status-cell colours in ApplyWarningRowStyle,
        /// matched case-insensitively against Missing, Typical, Custom and Name changed.
        /// </summary>
        private DataGridViewTextBoxColumn statusColumn;

        /// <summary>
        /// Each of the three events is raised through InvokeSafe from its button's Click, with this
        /// page as sender and EventArgs.Empty.
        /// </summary>
        public event EventHandler EnableAllWarnings;

        public event EventHandler TypicalWarnings;

        public event EventHandler DisableWarnings;

        public FeedbacksSettingsPage()
        {
            InitializeComponent();
            // ApplyTheme must run after InitializeComponent, because it sets properties on the
            // controls created there; the fields would still be null before it.
            ApplyTheme();

            enableAllButton.Click += (sender, e) =>
                this.InvokeSafe(EnableAllWarnings, this, EventArgs.Empty);
            typicalButton.Click += (sender, e) =>
                this.InvokeSafe(TypicalWarnings, this, EventArgs.Empty);
            noneButton.Click += (sender, e) =>
                this.InvokeSafe(DisableWarnings, this, EventArgs.Empty);
            // These handlers work together: the dirty-state handler commits an edit as soon as it
            // happens, so CellValueChanged fires at once and the row is restyled.
            warningsGrid.EditingControlShowing += WarningsGrid_EditingControlShowing;
            warningsGrid.CurrentCellDirtyStateChanged += WarningsGrid_CurrentCellDirtyStateChanged;
            warningsGrid.CellValueChanged += WarningsGrid_CellValueChanged;
        }

        /// <summary>
        /// Appends the delays as boxed ints without clearing existing items, so a second call adds
        /// the values again; a null array throws from Cast.
        /// </summary>
        public virtual void SetAvailableDelays(int[] delays)
        {
            this.InvokeIfRequired(() =>
            {
                delayComboBox.Items.AddRange(delays.Cast<object>().ToArray());
            });
        }

        /// <summary>
        /// Selection works by equality against the boxed ints added in SetAvailableDelays, so the
        /// value must be one of those delays.
        /// </summary>
        public virtual void SetDelay(int delay)
        {
            this.InvokeIfRequired(() =>
            {
                delayComboBox.SelectedItem = delay;
            });
        }

        /// <summary>
        /// Returns 0 when nothing is selected, because the type pattern fails on a null
        /// SelectedItem; the result is copied out through the captured local.
        /// </summary>
        public virtual int GetDelay()
        {
            var delay = 0;
            this.InvokeIfRequired(() =>
            {
                if (delayComboBox.SelectedItem is int selectedDelay)
                {
                    delay = selectedDelay;
                }
            });
            return delay;
        }

        /// <summary>
        /// Replaces every row, and a null sequence just leaves the grid empty. Values are added by
        /// position, so their order must match the column order built in InitializeComponent:
        /// Enabled, DataID, Name, Category, Unit, Min, Max, Status.
        /// </summary>
        public virtual void SetWarningRows(IEnumerable<DataLinkWarningViewRow> rows)
        {
            this.InvokeIfRequired(() =>
            {
                warningsGrid.Rows.Clear();
                foreach (var row in rows ?? Enumerable.Empty<DataLinkWarningViewRow>())
                {
                    warningsGrid.Rows.Add(
                        row.Enabled,
                        row.DataId,
                        row.Name,
                        row.Category,
                        row.Unit,
                        row.MinWarning,
                        row.MaxWarning,
                        row.Status);
                    // Rows.Add appended the row at the end, so the last index is the row just
                    // added.
                    ApplyWarningRowStyle(warningsGrid.Rows[warningsGrid.Rows.Count - 1]);
                }
            });
        }

        /// <summary>
        /// Cell values are converted, not validated. The min and max limits stay as text for the
        /// caller to check, and a DataID that does not parse comes back as 0.
        /// </summary>
        public virtual DataLinkWarningViewRow[] GetWarningRows()
        {
            var rows = new List<DataLinkWarningViewRow>();
            this.InvokeIfRequired(() =>
            {
                // Pushes text still held in an open editor into its cell; without it, a limit
                // being typed when this is called would be read as the old value.
                warningsGrid.EndEdit();
                foreach (DataGridViewRow row in warningsGrid.Rows)
                {
                    // Skips the placeholder row that exists only when user row adding is enabled.
                    if (row.IsNewRow)
                    {
                        continue;
                    }

                    rows.Add(new DataLinkWarningViewRow
                    {
                        Enabled = GetCellBoolean(row, enabledColumn.Index),
                        DataId = GetCellUShort(row, dataIdColumn.Index),
                        Name = GetCellString(row, nameColumn.Index),
                        Category = GetCellString(row, categoryColumn.Index),
                        Unit = GetCellString(row, unitColumn.Index),
                        MinWarning = GetCellString(row, minWarningColumn.Index),
                        MaxWarning = GetCellString(row, maxWarningColumn.Index),
                        Status = GetCellString(row, statusColumn.Index)
                    });
                }
            });

            return rows.ToArray();
        }

        public virtual void ShowValidationError(string message)
        {
            this.InvokeIfRequired(() =>
            {
                MessageBox.Show(
                    this,
                    message,
                    "Alarm settings",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            });
        }

        /// <summary>
        /// Null cell values become an empty string, so callers never see null.
        /// </summary>
        private static string GetCellString(DataGridViewRow row, int index)
        {
            return Convert.ToString(row.Cells[index].Value) ?? string.Empty;
        }

        /// <summary>
        /// Any text that is not a whole number from 0 to 65535 becomes 0. For example, "42" gives
        /// 42, while "70000" or "abc" give 0.
        /// </summary>
        private static ushort GetCellUShort(DataGridViewRow row, int index)
        {
            return ushort.TryParse(GetCellString(row, index), out var value)
                ? value
                : (ushort)0;
        }

        /// <summary>
        /// Only a boxed true counts. Null, false, or a non-bool value such as the string "True" all
        /// give false.
        /// </summary>
        private static bool GetCellBoolean(DataGridViewRow row, int index)
        {
            var value = row.Cells[index].Value;
            return value is bool boolean && boolean;
        }

        private void ApplyTheme()
        {
            BackColor = Theme.Surface;
            ForeColor = Theme.TextPrimary;

            contentPanel.BackColor = Theme.Surface;
            tableLayoutPanel1.BackColor = Theme.Surface;
            warningButtonsPanel.BackColor = Theme.Surface;

            titleLabel.ForeColor = Theme.TextPrimary;
            label1.ForeColor = Theme.TextPrimary;
            delayComboBox.BackColor = Theme.SurfaceInput;
            delayComboBox.ForeColor = Theme.TextOnLight;

            ApplyButtonTheme(enableAllButton);
            ApplyButtonTheme(typicalButton);
            ApplyButtonTheme(noneButton);
            ApplyGridTheme();
        }

        /// <summary>
        /// With UseVisualStyleBackColor left true, the system style would paint over BackColor; the
        /// FlatAppearance colours apply only with FlatStyle.Flat.
        /// </summary>
        private static void ApplyButtonTheme(Button button)
        {
            button.UseVisualStyleBackColor = false;
            button.FlatStyle = FlatStyle.Flat;
            button.BackColor = Theme.SurfaceRaised;
            button.ForeColor = Theme.TextPrimary;
            button.FlatAppearance.BorderColor = Theme.BorderStrong;
            button.FlatAppearance.MouseOverBackColor = Theme.SurfaceHeader;
            button.FlatAppearance.MouseDownBackColor = Theme.AccentTelemetrySoft;
        }

        private void ApplyGridTheme()
        {
            // The header cell style colours below are ignored unless EnableHeadersVisualStyles is
            // false.
            warningsGrid.EnableHeadersVisualStyles = false;
            warningsGrid.BackgroundColor = Theme.Surface;
            warningsGrid.BorderStyle = BorderStyle.FixedSingle;
            warningsGrid.GridColor = Theme.SettingsGridDivider;
            warningsGrid.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            warningsGrid.RowHeadersVisible = false;

            warningsGrid.ColumnHeadersDefaultCellStyle.BackColor = Theme.SurfaceHeader;
            warningsGrid.ColumnHeadersDefaultCellStyle.ForeColor = Theme.TextPrimary;
            warningsGrid.ColumnHeadersDefaultCellStyle.SelectionBackColor = Theme.SurfaceHeader;
            warningsGrid.ColumnHeadersDefaultCellStyle.SelectionForeColor = Theme.TextPrimary;
            warningsGrid.ColumnHeadersDefaultCellStyle.Font = Theme.UiBoldFont(8.25f);

            warningsGrid.DefaultCellStyle.BackColor = Theme.SettingsGridRow;
            warningsGrid.DefaultCellStyle.ForeColor = Theme.TextPrimary;
            warningsGrid.DefaultCellStyle.SelectionBackColor = Theme.AccentSelection;
            warningsGrid.DefaultCellStyle.SelectionForeColor = Color.White;

            warningsGrid.AlternatingRowsDefaultCellStyle.BackColor = Theme.SettingsGridAltRow;
            warningsGrid.AlternatingRowsDefaultCellStyle.ForeColor = Theme.TextPrimary;
            warningsGrid.AlternatingRowsDefaultCellStyle.SelectionBackColor = Theme.AccentSelection;
            warningsGrid.AlternatingRowsDefaultCellStyle.SelectionForeColor = Color.White;

            // RowsDefaultCellStyle overrides DefaultCellStyle for data rows, and
            // AlternatingRowsDefaultCellStyle overrides both on odd rows.
            warningsGrid.RowsDefaultCellStyle.BackColor = Theme.SettingsGridRow;
            warningsGrid.RowsDefaultCellStyle.ForeColor = Theme.TextPrimary;
            warningsGrid.RowsDefaultCellStyle.SelectionBackColor = Theme.AccentSelection;
            warningsGrid.RowsDefaultCellStyle.SelectionForeColor = Color.White;
        }

        /// <summary>
        /// Row and cell styles outrank the grid-level styles, so the alternating background is
        /// worked out again here from row.Index. Row 0 gets SettingsGridRow and row 1 gets
        /// SettingsGridAltRow.
        /// </summary>
        private void ApplyWarningRowStyle(DataGridViewRow row)
        {
            var enabled = GetCellBoolean(row, enabledColumn.Index);
            var status = GetCellString(row, statusColumn.Index);
            var rowBack = row.Index % 2 == 0
                ? Theme.SettingsGridRow
                : Theme.SettingsGridAltRow;
            // Disabled rows keep the background but switch to the secondary text colour.
            var foreColor = enabled ? Theme.TextPrimary : Theme.TextSecondary;

            // A Missing row replaces both background and text colour, whatever its Enabled value.
            if (status.Equals("Missing", StringComparison.OrdinalIgnoreCase))
            {
                rowBack = Theme.SurfaceSunken;
                foreColor = Theme.TextMuted;
            }

            row.DefaultCellStyle.BackColor = rowBack;
            row.DefaultCellStyle.ForeColor = foreColor;
            row.DefaultCellStyle.SelectionBackColor = Theme.AccentSelection;
            row.DefaultCellStyle.SelectionForeColor = Color.White;

            // Every cell's own Style is reset as well, because it takes precedence over the row
            // style. This also clears a status colour left by an earlier pass before it is set
            // again below.
            foreach (DataGridViewCell cell in row.Cells)
            {
                cell.Style.BackColor = rowBack;
                cell.Style.ForeColor = foreColor;
                cell.Style.SelectionBackColor = Theme.AccentSelection;
                cell.Style.SelectionForeColor = Color.White;
            }

            // The status cell gets its own text colour on top of the row colour; any unrecognised
            // status keeps foreColor.
            var statusCell = row.Cells[statusColumn.Index];
            if (status.Equals("Typical", StringComparison.OrdinalIgnoreCase))
            {
                statusCell.Style.ForeColor = Theme.StatusOk;
            }
            else if (status.Equals("Custom", StringComparison.OrdinalIgnoreCase))
            {
                statusCell.Style.ForeColor = Theme.AccentTelemetry;
            }
            else if (status.Equals("Name changed", StringComparison.OrdinalIgnoreCase))
            {
                statusCell.Style.ForeColor = Theme.StatusWarning;
            }
            else if (status.Equals("Missing", StringComparison.OrdinalIgnoreCase))
            {
                statusCell.Style.ForeColor = Theme.StatusCritical;
            }
        }

        /// <summary>
        /// The editing control, such as the TextBox for a min or max cell, uses the input colours
        /// while editing.
        /// </summary>
        private void WarningsGrid_EditingControlShowing(
            object sender,
            DataGridViewEditingControlShowingEventArgs e)
        {
            e.Control.BackColor = Theme.SurfaceInput;
            e.Control.ForeColor = Theme.TextOnLight;
        }

        /// <summary>
        /// Without this commit, a checkbox toggle would stay pending until the cell lost focus, and
        /// the row's colours would lag behind.
        /// </summary>
        private void WarningsGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (warningsGrid.IsCurrentCellDirty)
            {
                warningsGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Restyles only the affected data row, so toggling Enabled updates its text colour; header
        /// changes arrive with RowIndex -1 and are ignored.
        /// </summary>
        private void WarningsGrid_CellValueChanged(
            object sender,
            DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.RowIndex < warningsGrid.Rows.Count)
            {
                ApplyWarningRowStyle(warningsGrid.Rows[e.RowIndex]);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The layout table has a fixed 120-pixel label column and a stretching second column, with
        /// rows of 25, 28 and 34 pixels and the grid filling the rest. Only the Enabled, Min
        /// Warning and Max Warning columns are editable.
        /// </summary>
        private void InitializeComponent()
        {
            contentPanel = new Panel();
            tableLayoutPanel1 = new TableLayoutPanel();
            titleLabel = new Label();
            label1 = new Label();
            delayComboBox = new ComboBox();
            warningButtonsPanel = new FlowLayoutPanel();
            enableAllButton = new Button();
            typicalButton = new Button();
            noneButton = new Button();
            warningsGrid = new DataGridView();
            enabledColumn = new DataGridViewCheckBoxColumn();
            dataIdColumn = new DataGridViewTextBoxColumn();
            nameColumn = new DataGridViewTextBoxColumn();
            categoryColumn = new DataGridViewTextBoxColumn();
            unitColumn = new DataGridViewTextBoxColumn();
            minWarningColumn = new DataGridViewTextBoxColumn();
            maxWarningColumn = new DataGridViewTextBoxColumn();
            statusColumn = new DataGridViewTextBoxColumn();
            contentPanel.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            warningButtonsPanel.SuspendLayout();
            ((ISupportInitialize)warningsGrid).BeginInit();
            SuspendLayout();
            // 
            // contentPanel
            // 
            contentPanel.Controls.Add(tableLayoutPanel1);
            contentPanel.Dock = DockStyle.Fill;
            contentPanel.Location = new System.Drawing.Point(0, 0);
            contentPanel.Name = "contentPanel";
            contentPanel.Size = new System.Drawing.Size(620, 420);
            contentPanel.TabIndex = 2;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(titleLabel, 0, 0);
            tableLayoutPanel1.Controls.Add(label1, 0, 1);
            tableLayoutPanel1.Controls.Add(delayComboBox, 1, 1);
            tableLayoutPanel1.Controls.Add(warningButtonsPanel, 0, 2);
            tableLayoutPanel1.Controls.Add(warningsGrid, 0, 3);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 4;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 34F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new System.Drawing.Size(620, 420);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // titleLabel
            // 
            titleLabel.AutoSize = true;
            tableLayoutPanel1.SetColumnSpan(titleLabel, 2);
            titleLabel.Dock = DockStyle.Fill;
            titleLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            titleLabel.Location = new System.Drawing.Point(3, 0);
            titleLabel.Name = "titleLabel";
            titleLabel.Size = new System.Drawing.Size(614, 25);
            titleLabel.TabIndex = 0;
            titleLabel.Text = "Alarms";
            titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Dock = DockStyle.Fill;
            label1.Location = new System.Drawing.Point(3, 25);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(114, 28);
            label1.TabIndex = 1;
            label1.Text = "Delay:";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // delayComboBox
            // 
            delayComboBox.Dock = DockStyle.Left;
            delayComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            delayComboBox.FormattingEnabled = true;
            delayComboBox.Location = new System.Drawing.Point(123, 28);
            delayComboBox.Name = "delayComboBox";
            delayComboBox.Size = new System.Drawing.Size(110, 21);
            delayComboBox.TabIndex = 2;
            // 
            // warningButtonsPanel
            // 
            tableLayoutPanel1.SetColumnSpan(warningButtonsPanel, 2);
            warningButtonsPanel.Controls.Add(enableAllButton);
            warningButtonsPanel.Controls.Add(typicalButton);
            warningButtonsPanel.Controls.Add(noneButton);
            warningButtonsPanel.Dock = DockStyle.Fill;
            warningButtonsPanel.Location = new System.Drawing.Point(3, 56);
            warningButtonsPanel.Name = "warningButtonsPanel";
            warningButtonsPanel.Size = new System.Drawing.Size(614, 28);
            warningButtonsPanel.TabIndex = 3;
            warningButtonsPanel.WrapContents = false;
            // 
            // enableAllButton
            // 
            enableAllButton.Location = new System.Drawing.Point(3, 3);
            enableAllButton.Name = "enableAllButton";
            enableAllButton.Size = new System.Drawing.Size(75, 23);
            enableAllButton.TabIndex = 0;
            enableAllButton.Text = "Enable All";
            enableAllButton.UseVisualStyleBackColor = true;
            // 
            // typicalButton
            // 
            typicalButton.Location = new System.Drawing.Point(84, 3);
            typicalButton.Name = "typicalButton";
            typicalButton.Size = new System.Drawing.Size(75, 23);
            typicalButton.TabIndex = 1;
            typicalButton.Text = "Typical";
            typicalButton.UseVisualStyleBackColor = true;
            // 
            // noneButton
            // 
            noneButton.Location = new System.Drawing.Point(165, 3);
            noneButton.Name = "noneButton";
            noneButton.Size = new System.Drawing.Size(75, 23);
            noneButton.TabIndex = 2;
            noneButton.Text = "None";
            noneButton.UseVisualStyleBackColor = true;
            // 
            // warningsGrid
            // 
            warningsGrid.AllowUserToAddRows = false;
            warningsGrid.AllowUserToDeleteRows = false;
            warningsGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            warningsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            warningsGrid.Columns.AddRange(new DataGridViewColumn[] { enabledColumn, dataIdColumn, nameColumn, categoryColumn, unitColumn, minWarningColumn, maxWarningColumn, statusColumn });
            tableLayoutPanel1.SetColumnSpan(warningsGrid, 2);
            warningsGrid.Dock = DockStyle.Fill;
            warningsGrid.Location = new System.Drawing.Point(3, 90);
            warningsGrid.MultiSelect = false;
            warningsGrid.Name = "warningsGrid";
            warningsGrid.RowHeadersVisible = false;
            warningsGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            warningsGrid.Size = new System.Drawing.Size(614, 327);
            warningsGrid.TabIndex = 4;
            // 
            // enabledColumn
            // 
            enabledColumn.FillWeight = 52F;
            enabledColumn.HeaderText = "Enabled";
            enabledColumn.Name = "enabledColumn";
            // 
            // dataIdColumn
            // 
            dataIdColumn.FillWeight = 55F;
            dataIdColumn.HeaderText = "DataID";
            dataIdColumn.Name = "dataIdColumn";
            dataIdColumn.ReadOnly = true;
            // 
            // nameColumn
            // 
            nameColumn.FillWeight = 160F;
            nameColumn.HeaderText = "Name";
            nameColumn.Name = "nameColumn";
            nameColumn.ReadOnly = true;
            // 
            // categoryColumn
            // 
            categoryColumn.FillWeight = 100F;
            categoryColumn.HeaderText = "Category";
            categoryColumn.Name = "categoryColumn";
            categoryColumn.ReadOnly = true;
            // 
            // unitColumn
            // 
            unitColumn.FillWeight = 60F;
            unitColumn.HeaderText = "Unit";
            unitColumn.Name = "unitColumn";
            unitColumn.ReadOnly = true;
            // 
            // minWarningColumn
            // 
            minWarningColumn.FillWeight = 80F;
            minWarningColumn.HeaderText = "Min Warning";
            minWarningColumn.Name = "minWarningColumn";
            // 
            // maxWarningColumn
            // 
            maxWarningColumn.FillWeight = 80F;
            maxWarningColumn.HeaderText = "Max Warning";
            maxWarningColumn.Name = "maxWarningColumn";
            // 
            // statusColumn
            // 
            statusColumn.FillWeight = 95F;
            statusColumn.HeaderText = "Status";
            statusColumn.Name = "statusColumn";
            statusColumn.ReadOnly = true;
            // 
            // FeedbacksSettingsPage
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(contentPanel);
            Name = "FeedbacksSettingsPage";
            Size = new System.Drawing.Size(620, 420);
            contentPanel.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            warningButtonsPanel.ResumeLayout(false);
            ((ISupportInitialize)warningsGrid).EndInit();
            ResumeLayout(false);
        }
    }
}
