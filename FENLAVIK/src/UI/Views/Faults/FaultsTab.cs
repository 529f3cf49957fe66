/*
 * Builds a fault-log screen: a header of status labels and command buttons above a split body
 * holding the codes grid, the history grid and the freeze-frame list. Button clicks and history
 * row selection are only re-raised as events. All content arrives through the Set methods, each
 * run on the UI thread through InvokeIfRequired, and each replaces the whole grid or list rather
 * than patching it. SetState stores four flags that UpdateButtons turns into enabled states. The
 * constructor calls UpdateButtons once with every flag false, so at first only Open report is
 * usable and Close report is hidden.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.Models.Data.Faults;

namespace FENLAVIK.UI.Views.Faults
{
    using Util = FENLAVIK.Models.Data.Util;
    /// <summary>
    /// The diagnostics workspace: the ECU's fault log - active codes and historic records with their
    /// freeze frames. Pure view: the presenter supplies the display rows. The tab stays hidden until
    /// it is revealed through TabToolStripItem.
    /// </summary>
    public class FaultsTab : UserControl, IFaultsView
    {
        /// <summary>
        /// Menu item that stands in for a tab header; checking it recolours it and raises
        /// TabSelected.
        /// </summary>
        public ToolStripMenuItem TabToolStripItem { get; private set; }

        public event EventHandler TabSelected;
        public event EventHandler RefreshRequested;
        public event EventHandler LoadHistoryRequested;
        public event EventHandler ClearRequested;
        public event EventHandler EraseRequested;
        public event EventHandler SaveReportRequested;
        public event EventHandler OpenReportRequested;
        public event EventHandler CloseReportRequested;
        /// <summary>
        /// Carries the Ordinal of the selected history record, or -1 when no record row is
        /// selected.
        /// </summary>
        public event EventHandler<int> RecordSelected;

        readonly Panel headerPanel = new Panel();
        readonly FlowLayoutPanel infoFlow = new FlowLayoutPanel();
        readonly FlowLayoutPanel buttonFlow = new FlowLayoutPanel();

        readonly Label sourceLabel = new Label();
        readonly Label engineHoursLabel = new Label();
        readonly Label logUsageLabel = new Label();
        readonly Label modeLabel = new Label();
        readonly Label logStatusLabel = new Label();
        readonly Label droppedLabel = new Label();
        readonly Label busyLabel = new Label();

        readonly ToolTip toolTip = new ToolTip();
        readonly Button refreshButton = new Button();
        readonly Button loadHistoryButton = new Button();
        readonly Button clearButton = new Button();
        readonly Button eraseButton = new Button();
        readonly Button saveReportButton = new Button();
        readonly Button openReportButton = new Button();
        readonly Button closeReportButton = new Button();

        readonly SplitContainer mainSplit = new SplitContainer();    // codes+history | freeze frame
        readonly SplitContainer leftSplit = new SplitContainer();    // codes | history
        readonly Label summaryTitle = new Label();
        readonly Label historyTitle = new Label();
        readonly Label frameTitle = new Label();
        readonly DataGridView summaryGrid = new DataGridView();
        readonly DataGridView historyGrid = new DataGridView();
        readonly ListView frameList = new ListView();

        /// <summary>
        /// Holds the 30-pixel info row plus the button row that fills the rest of the header.
        /// </summary>
        const int HEADER_HEIGHT = 74;

        /// <summary>
        /// The four state flags are written only by SetState and read only by UpdateButtons.
        /// </summary>
        bool live;
        bool offline;
        bool busy;
        bool engineRunning;
        /// <summary>
        /// True while SetHistory rebuilds the history grid, so the selection changes caused by
        /// clearing and refilling rows raise no RecordSelected.
        /// </summary>
        bool suppressSelection;

        public FaultsTab()
        {
            Dock = DockStyle.Fill;
            BackColor = Theme.Canvas;
            ForeColor = Theme.TextPrimary;
            Font = Theme.UiFont(8.75f, FontStyle.Regular);
            // UpdateButtons runs last because it needs every button built by BuildHeader.
            InitializeTabStripItem();
            BuildHeader();
            BuildBody();
            UpdateButtons();
        }

        void InitializeTabStripItem()
        {
            TabToolStripItem = new ToolStripMenuItem(Strings.FaultsTabName);
            TabToolStripItem.BackColor = Theme.TABBackColorGeneral;
            TabToolStripItem.ForeColor = Theme.TABTextColor;
            TabToolStripItem.Font = Theme.UiBoldFont(8.25f);
            TabToolStripItem.Padding = new Padding(10, 4, 10, 4);
            TabToolStripItem.Margin = new Padding(1, 0, 1, 0);
            TabToolStripItem.Visible = false;   // hidden until revealed
            // TabSelected fires only on the change to Checked; unchecking just restores the normal
            // colour.
            TabToolStripItem.CheckStateChanged += (sender, e) =>
            {
                if (TabToolStripItem.CheckState == CheckState.Checked)
                {
                    TabToolStripItem.BackColor = Theme.TABBackColorActive;
                    this.InvokeSafe(TabSelected, this, EventArgs.Empty);
                }
                else
                {
                    TabToolStripItem.BackColor = Theme.TABBackColorGeneral;
                }
            };
        }

        // ----- IFaultsView: tab presence ----------------------------------------------------------------------

        public void SetTabVisible(bool visible)
        {
            this.InvokeIfRequired(() => TabToolStripItem.Visible = visible);
        }

        public void SetTabText(string text)
        {
            this.InvokeIfRequired(() => TabToolStripItem.Text = text);
        }

        public void SelectTab()
        {
            // The item is made visible before the click, so selecting a hidden tab also reveals
            // it.
            this.InvokeIfRequired(() =>
            {
                TabToolStripItem.Visible = true;
                TabToolStripItem.PerformClick();
            });
        }

        // ----- header -----------------------------------------------------------------------------------------

        void BuildHeader()
        {
            headerPanel.Dock = DockStyle.Top;
            headerPanel.Height = HEADER_HEIGHT;
            headerPanel.BackColor = Theme.SurfaceHeader;
            headerPanel.Padding = new Padding(8, 4, 8, 2);

            // The info row is added to headerPanel after buttonFlow, so WinForms docks it to the
            // top first and buttonFlow fills only the space left below it.
            infoFlow.Dock = DockStyle.Top;
            infoFlow.Height = 30;
            infoFlow.FlowDirection = FlowDirection.LeftToRight;
            infoFlow.WrapContents = false;
            infoFlow.AutoSize = false;
            infoFlow.BackColor = Color.Transparent;
            // All six info labels get the common style here; the source label is restyled after
            // the loop, so those two lines must stay below it.
            foreach (Label label in new[] { sourceLabel, engineHoursLabel, logUsageLabel, modeLabel, logStatusLabel, droppedLabel })
            {
                label.AutoSize = true;
                label.ForeColor = Theme.TextPrimary;
                label.Font = Theme.UiFont(9.0f, FontStyle.Regular);
                label.Margin = new Padding(0, 6, 22, 0);
                infoFlow.Controls.Add(label);
            }
            sourceLabel.Font = Theme.UiBoldFont(9.0f);
            sourceLabel.ForeColor = Theme.AccentTelemetry;

            buttonFlow.Dock = DockStyle.Fill;
            buttonFlow.FlowDirection = FlowDirection.LeftToRight;
            buttonFlow.WrapContents = false;
            buttonFlow.BackColor = Color.Transparent;
            // Buttons appear left to right in call order; each one only raises its view event, and
            // the handler decides what happens.
            SetupButton(refreshButton, "Refresh", "Read the fault log summary again.",
                        (s, e) => RefreshRequested?.Invoke(this, EventArgs.Empty));
            SetupButton(loadHistoryButton, "Load history", "Fetch every record of the history, newest first.",
                        (s, e) => LoadHistoryRequested?.Invoke(this, EventArgs.Empty));
            SetupButton(clearButton, "Clear", "Zero the clearable counters. Lifetime counts and the history are kept.",
                        (s, e) => ClearRequested?.Invoke(this, EventArgs.Empty));
            SetupButton(eraseButton, "Erase history", "Wipe the whole fault log. The engine must be stopped.",
                        (s, e) => EraseRequested?.Invoke(this, EventArgs.Empty));
            SetupButton(saveReportButton, "Save diagnostic report...", "Save everything shown here to a file you can email.",
                        (s, e) => SaveReportRequested?.Invoke(this, EventArgs.Empty));
            SetupButton(openReportButton, "Open report...", "Open a saved diagnostic report (read-only).",
                        (s, e) => OpenReportRequested?.Invoke(this, EventArgs.Empty));
            SetupButton(closeReportButton, "Close report", "Back to the connected ECU.",
                        (s, e) => CloseReportRequested?.Invoke(this, EventArgs.Empty));

            // busyLabel is added after all the buttons, so it sits to the right of the last one.
            busyLabel.AutoSize = true;
            busyLabel.ForeColor = Theme.AccentTelemetry;
            busyLabel.Font = Theme.UiFont(8.5f, FontStyle.Regular);
            busyLabel.Margin = new Padding(12, 8, 0, 0);
            buttonFlow.Controls.Add(busyLabel);

            headerPanel.Controls.Add(buttonFlow);
            headerPanel.Controls.Add(infoFlow);
            Controls.Add(headerPanel);
        }

        /// <summary>
        /// Sets the look, click handler and tooltip of one header button and appends it to
        /// buttonFlow.
        /// </summary>
        void SetupButton(Button button, string text, string tip, EventHandler onClick)
        {
            button.Text = text;
            button.AutoSize = true;
            button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            button.Padding = new Padding(6, 2, 6, 2);
            button.Margin = new Padding(0, 4, 6, 0);
            button.Click += onClick;
            ThemeApplicator.ApplyButton(button, false);
            toolTip.SetToolTip(button, tip);
            buttonFlow.Controls.Add(button);
        }

        // ----- body -------------------------------------------------------------------------------------------

        void BuildBody()
        {
            mainSplit.Dock = DockStyle.Fill;
            mainSplit.Orientation = Orientation.Vertical;       // panels side by side
            mainSplit.BackColor = Theme.Canvas;
            mainSplit.SplitterWidth = 6;

            leftSplit.Dock = DockStyle.Fill;
            leftSplit.Orientation = Orientation.Horizontal;     // panels stacked
            leftSplit.BackColor = Theme.Canvas;
            leftSplit.SplitterWidth = 6;

            SetupTitle(summaryTitle, "Codes");
            SetupTitle(historyTitle, "History");
            SetupTitle(frameTitle, "Freeze frame");

            // Nine columns in this order; SetSummary adds cell values in the same order and styles
            // cells 3 (Severity) and 4 (State) by index, so reordering columns means changing both
            // places.
            SetupGrid(summaryGrid);
            summaryGrid.Columns.Add(TextColumn("Code", 56));
            summaryGrid.Columns.Add(TextColumn("Name", 220, fill: true));
            summaryGrid.Columns.Add(TextColumn("Kind", 56));
            summaryGrid.Columns.Add(TextColumn("Severity", 70));
            summaryGrid.Columns.Add(TextColumn("State", 110));
            summaryGrid.Columns.Add(TextColumn("Count", 56));
            summaryGrid.Columns.Add(TextColumn("Lifetime", 64));
            summaryGrid.Columns.Add(TextColumn("First seen", 150));
            summaryGrid.Columns.Add(TextColumn("Last seen", 150));

            // SetHistory styles cell 3 (Description) by index, so this column order must match its
            // Rows.Add call.
            SetupGrid(historyGrid);
            historyGrid.Columns.Add(TextColumn("#", 40));
            historyGrid.Columns.Add(TextColumn("Type", 90));
            historyGrid.Columns.Add(TextColumn("Code", 56));
            historyGrid.Columns.Add(TextColumn("Description", 240, fill: true));
            historyGrid.Columns.Add(TextColumn("Hours", 76));
            historyGrid.Columns.Add(TextColumn("Date", 120));
            historyGrid.Columns.Add(TextColumn("Count", 56));
            historyGrid.SelectionChanged += HistoryGrid_SelectionChanged;

            frameList.Dock = DockStyle.Fill;
            frameList.View = View.Details;
            frameList.FullRowSelect = true;
            frameList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            frameList.ShowGroups = true;
            frameList.BackColor = Theme.Surface;
            frameList.ForeColor = Theme.TextPrimary;
            frameList.BorderStyle = BorderStyle.None;
            frameList.Font = Theme.UiFont(8.75f, FontStyle.Regular);
            frameList.Columns.Add("Name", 220);
            frameList.Columns.Add("Value", 110, HorizontalAlignment.Right);
            frameList.Columns.Add("Unit", 70);
            frameList.Resize += (s, e) => AutoSizeFrameColumns();

            Panel leftTop = new Panel { Dock = DockStyle.Fill, BackColor = Theme.Canvas };
            leftTop.Controls.Add(summaryGrid);
            // Each title is added after its grid, so the title docks to the top first and the grid
            // fills what is left; the same holds for the other two panels.
            leftTop.Controls.Add(summaryTitle);
            Panel leftBottom = new Panel { Dock = DockStyle.Fill, BackColor = Theme.Canvas };
            leftBottom.Controls.Add(historyGrid);
            leftBottom.Controls.Add(historyTitle);
            Panel right = new Panel { Dock = DockStyle.Fill, BackColor = Theme.Canvas };
            right.Controls.Add(frameList);
            right.Controls.Add(frameTitle);

            leftSplit.Panel1.Controls.Add(leftTop);
            leftSplit.Panel2.Controls.Add(leftBottom);
            mainSplit.Panel1.Controls.Add(leftSplit);
            mainSplit.Panel2.Controls.Add(right);
            Controls.Add(mainSplit);
            // Moves mainSplit to the front of the z-order so it is docked last and fills only the
            // area below headerPanel; otherwise it would be docked first and take the whole
            // control.
            mainSplit.BringToFront();

            // Initial proportions once sized.
            Load += (s, e) =>
            {
                try
                {
                    // For example, a 1000-pixel-wide split puts the splitter at 620, and a
                    // 300-pixel one gives 186, raised to 200; a 400-pixel-high left split puts its
                    // splitter at 200, and a 200-pixel one gives 100, raised to 120.
                    mainSplit.SplitterDistance = Math.Max(200, (int)(mainSplit.Width * 0.62));
                    leftSplit.SplitterDistance = Math.Max(120, (int)(leftSplit.Height * 0.5));
                }
                catch (InvalidOperationException)
                {
                    // Window too small for the configured minimums; keep defaults.
                }
            };
        }

        static void SetupTitle(Label label, string text)
        {
            label.Text = text;
            label.Dock = DockStyle.Top;
            label.Height = 24;
            label.TextAlign = ContentAlignment.MiddleLeft;
            label.Padding = new Padding(6, 0, 0, 0);
            label.BackColor = Theme.SurfaceRaised;
            label.ForeColor = Theme.TextSecondary;
            label.Font = Theme.UiBoldFont(8.5f);
        }

        static void SetupGrid(DataGridView grid)
        {
            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.RowHeadersVisible = false;
            grid.MultiSelect = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            grid.BorderStyle = BorderStyle.None;
            grid.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            grid.GridColor = Theme.BorderSubtle;
            grid.BackgroundColor = Theme.Surface;
            grid.EnableHeadersVisualStyles = false;
            grid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            grid.ColumnHeadersDefaultCellStyle.BackColor = Theme.SurfaceHeader;
            grid.ColumnHeadersDefaultCellStyle.ForeColor = Theme.TextSecondary;
            grid.ColumnHeadersDefaultCellStyle.SelectionBackColor = Theme.SurfaceHeader;
            grid.ColumnHeadersDefaultCellStyle.Font = Theme.UiBoldFont(8.25f);
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            grid.ColumnHeadersHeight = 24;
            grid.DefaultCellStyle.BackColor = Theme.Surface;
            grid.DefaultCellStyle.ForeColor = Theme.TextPrimary;
            grid.DefaultCellStyle.SelectionBackColor = Theme.AccentSelection;
            grid.DefaultCellStyle.SelectionForeColor = Theme.TextPrimary;
            grid.DefaultCellStyle.Font = Theme.UiFont(8.75f, FontStyle.Regular);
            grid.AlternatingRowsDefaultCellStyle.BackColor = Theme.SettingsGridAltRow;
            grid.RowTemplate.Height = 22;
            grid.Font = Theme.UiFont(8.75f, FontStyle.Regular);
        }

        /// <summary>
        /// Makes a read-only, unsortable text column. A fill column stretches to take spare width,
        /// and its minimum is raised to its nominal width so it never shrinks below it, for example
        /// Name at 220; the other columns may shrink to 30.
        /// </summary>
        static DataGridViewTextBoxColumn TextColumn(string header, int width, bool fill = false)
        {
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn
            {
                HeaderText = header,
                Width = width,
                MinimumWidth = 30,
                ReadOnly = true,
                SortMode = DataGridViewColumnSortMode.NotSortable,
            };
            if (fill)
            {
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                column.MinimumWidth = width;
            }
            return column;
        }

        /// <summary>
        /// Gives the Name column whatever the Value and Unit columns leave. For example, a client
        /// width of 500 gives 500 - 110 - 70 - 4 = 316; a width of 250 gives 66, raised to 120. It
        /// does nothing before the three columns exist or while the list has no width.
        /// </summary>
        void AutoSizeFrameColumns()
        {
            if (frameList.Columns.Count < 3 || frameList.ClientSize.Width <= 0)
            {
                return;
            }
            int width = frameList.ClientSize.Width - frameList.Columns[1].Width - frameList.Columns[2].Width - 4;
            frameList.Columns[0].Width = Math.Max(120, width);
        }

        // ----- IFaultsView ------------------------------------------------------------------------------------

        public void SetHeader(FaultsHeaderInfo header)
        {
            this.InvokeIfRequired(() =>
            {
                // The header fields arrive as ready-made text; only the label prefixes are added
                // here.
                sourceLabel.Text = header.Source;
                engineHoursLabel.Text = "Engine hours: " + header.EngineHours;
                logUsageLabel.Text = "Log: " + header.LogUsage;
                modeLabel.Text = "Mode: " + header.Mode;
                logStatusLabel.Text = "Status: " + header.LogStatus;
                // The warning colour and the hint tooltip follow each new header, so a cleared
                // warning turns back to normal text.
                logStatusLabel.ForeColor = header.LogStatusWarning ? Theme.StatusWarning : Theme.TextPrimary;
                toolTip.SetToolTip(logStatusLabel, header.LogStatusHint);
                droppedLabel.Text = "Dropped: " + header.Dropped;
                toolTip.SetToolTip(droppedLabel, "Records dropped because the log filled while the engine was running.");
            });
        }

        public void SetSummary(IList<FaultSummaryRow> rows)
        {
            this.InvokeIfRequired(() =>
            {
                // Rows.Add takes the values positionally in column order, and the source row is
                // kept in Tag.
                summaryGrid.SuspendLayout();
                summaryGrid.Rows.Clear();
                foreach (FaultSummaryRow row in rows)
                {
                    int rowIndex = summaryGrid.Rows.Add(row.Code.ToString(), row.Name,
                                           FaultEnumText.Text(row.Kind), FaultEnumText.Text(row.Severity), FaultEnumText.Text(row.State),
                                           row.Count.ToString(), row.Lifetime.ToString(), row.FirstSeen, row.LastSeen);
                    DataGridViewRow gridRow = summaryGrid.Rows[rowIndex];
                    gridRow.Tag = row;
                    // The Severity cell is always coloured and bold; the State cell gets the same
                    // style only while the code is active.
                    Color severityColor = SeverityColor(row.Severity);
                    gridRow.Cells[3].Style.ForeColor = severityColor;
                    gridRow.Cells[3].Style.Font = Theme.UiBoldFont(8.75f);
                    if (row.IsActive)
                    {
                        gridRow.Cells[4].Style.ForeColor = severityColor;
                        gridRow.Cells[4].Style.Font = Theme.UiBoldFont(8.75f);
                    }
                    // A row with zero count is greyed through its row default style; the Severity
                    // cell, and the State cell when styled, set their own colour on the cell,
                    // which wins over the row default.
                    if (row.Count == 0)
                    {
                        gridRow.DefaultCellStyle.ForeColor = Theme.TextMuted;
                    }
                }
                // No row is left highlighted after a refill.
                summaryGrid.ClearSelection();
                summaryGrid.ResumeLayout();
                // For example, 0 rows give "Codes (none recorded)" and 3 rows give "Codes (3)".
                summaryTitle.Text = rows.Count == 0 ? "Codes (none recorded)" : "Codes (" + rows.Count + ")";
            });
        }

        /// <summary>
        /// Replaces the history rows and sets the title. After the rebuild nothing is selected and
        /// no RecordSelected has fired, so the receiver is not told that the old selection is gone.
        /// </summary>
        public void SetHistory(IList<FaultHistoryRow> rows, bool complete, bool loaded)
        {
            this.InvokeIfRequired(() =>
            {
                suppressSelection = true;
                historyGrid.SuspendLayout();
                historyGrid.Rows.Clear();
                foreach (FaultHistoryRow row in rows)
                {
                    int rowIndex = historyGrid.Rows.Add(row.Ordinal.ToString(), row.TypeText, row.Code,
                                            row.Description, row.Hours, row.Date, row.Count);
                    DataGridViewRow gridRow = historyGrid.Rows[rowIndex];
                    gridRow.Tag = row;
                    // A row with a severity colours only its Description; a row without one is
                    // greyed as a whole.
                    if (row.Severity.HasValue)
                    {
                        gridRow.Cells[3].Style.ForeColor = SeverityColor(row.Severity.Value);
                    }
                    else
                    {
                        gridRow.DefaultCellStyle.ForeColor = Theme.TextMuted;
                    }
                }
                historyGrid.ClearSelection();
                historyGrid.ResumeLayout();
                suppressSelection = false;
                // loaded wins over complete. For example, loaded false gives the not-loaded hint
                // whatever complete says; loaded true with complete false and 12 rows gives
                // "History (12 records so far...)".
                if (!loaded)
                {
                    historyTitle.Text = "History (not loaded - press Load history)";
                }
                else if (complete)
                {
                    historyTitle.Text = "History (" + rows.Count + " records, newest first)";
                }
                else
                {
                    historyTitle.Text = "History (" + rows.Count + " records so far...)";
                }
            });
        }

        /// <summary>
        /// Replaces the freeze frame with rows grouped by Category. A null or empty title falls
        /// back to "Freeze frame".
        /// </summary>
        public void SetFrame(string title, IList<FaultFrameRow> rows)
        {
            this.InvokeIfRequired(() =>
            {
                frameTitle.Text = string.IsNullOrEmpty(title) ? "Freeze frame" : title;
                frameList.BeginUpdate();
                frameList.Items.Clear();
                frameList.Groups.Clear();
                // A group is created the first time its category appears, so groups follow the
                // order in which categories first occur, and items keep their input order inside
                // each group.
                Dictionary<string, ListViewGroup> groups = new Dictionary<string, ListViewGroup>();
                foreach (FaultFrameRow row in rows)
                {
                    // Rows with no category share the "Other" group; a null name, value or unit is
                    // shown as empty text.
                    string category = string.IsNullOrEmpty(row.Category) ? "Other" : row.Category;
                    if (!groups.TryGetValue(category, out ListViewGroup group))
                    {
                        group = new ListViewGroup(category, category);
                        groups[category] = group;
                        frameList.Groups.Add(group);
                    }
                    ListViewItem item = new ListViewItem(new[] { row.Name ?? string.Empty, row.Value ?? string.Empty, row.Unit ?? string.Empty }, group);
                    item.ForeColor = Theme.TextPrimary;
                    frameList.Items.Add(item);
                }
                frameList.EndUpdate();
                // Recomputes the Name column width once the refilled list is laid out.
                AutoSizeFrameColumns();
            });
        }

        /// <summary>
        /// Stores the four flags and recomputes the buttons. busyText is shown only while busy is
        /// true and is cleared otherwise.
        /// </summary>
        public void SetState(bool live, bool offline, bool busy, string busyText, bool engineRunning)
        {
            this.InvokeIfRequired(() =>
            {
                this.live = live;
                this.offline = offline;
                this.busy = busy;
                this.engineRunning = engineRunning;
                busyLabel.Text = busy ? busyText : string.Empty;
                UpdateButtons();
            });
        }

        void UpdateButtons()
        {
            // For example, live true, offline false, busy false and engineRunning true enable
            // Refresh, Load history and Clear but not Erase; with a report open (offline true) the
            // read buttons go off, Save stays on while not busy, and Close appears.
            bool readable = live && !offline && !busy;
            refreshButton.Enabled = readable;
            loadHistoryButton.Enabled = readable;
            clearButton.Enabled = readable;
            // The log may be erased only while the engine is stopped.
            eraseButton.Enabled = readable && !engineRunning;
            // The erase tooltip follows engineRunning whether or not the button is enabled, so a
            // disabled Erase still tells why.
            toolTip.SetToolTip(eraseButton, engineRunning
                ? "Wipe the whole fault log. The engine must be stopped."
                : "Wipe the whole fault log (records, counters and lifetime counts). Engine hours are kept.");
            // A report may be saved from live data or from an open report; it may be opened any time.
            saveReportButton.Enabled = !busy && (live || offline);
            openReportButton.Enabled = !busy;
            closeReportButton.Enabled = offline;
            closeReportButton.Visible = offline;
        }

        /// <summary>
        /// MultiSelect is off, so at most one row is selected. The event sends -1 when there is no
        /// selection or the row's Tag is not a history row.
        /// </summary>
        void HistoryGrid_SelectionChanged(object sender, EventArgs e)
        {
            if (suppressSelection)
            {
                return;
            }
            int ordinal = -1;
            if (historyGrid.SelectedRows.Count > 0 && historyGrid.SelectedRows[0].Tag is FaultHistoryRow row)
            {
                ordinal = row.Ordinal;
            }
            RecordSelected?.Invoke(this, ordinal);
        }

        /// <summary>
        /// Fault and Critical share one colour; any other value falls back to the normal text
        /// colour.
        /// </summary>
        static Color SeverityColor(FaultSeverity severity)
        {
            switch (severity)
            {
                case FaultSeverity.Info:
                    return Theme.StatusOk;
                case FaultSeverity.Warning:
                    return Theme.StatusWarning;
                case FaultSeverity.Fault:
                case FaultSeverity.Critical:
                    return Theme.StatusCritical;
                default:
                    return Theme.TextPrimary;
            }
        }

        // ----- dialogs ----------------------------------------------------------------------------------------

        public string AskSaveReportPath(string defaultFileName)
        {
            // Returns the chosen path, or null on cancel. The extension is added when the name
            // lacks one, and overwriting needs confirmation. Unlike the setters, this dialog is
            // not passed through InvokeIfRequired.
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = "Save diagnostic report";
                dialog.Filter = "ME Fault Report | *.json";
                dialog.DefaultExt = "json";
                dialog.FileName = defaultFileName;
                dialog.AddExtension = true;
                dialog.OverwritePrompt = true;
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        public string AskOpenReportPath()
        {
            // Returns the path of an existing file, or null on cancel.
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "Open diagnostic report";
                dialog.Filter = "ME Fault Report | *.json";
                dialog.CheckFileExists = true;
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        public void ShowMessage(string text, string caption)
        {
            // ShowMessage and ShowError differ only in the icon.
            this.InvokeIfRequired(() => Util.ShowMessage(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information));
        }

        public void ShowError(string text, string caption)
        {
            this.InvokeIfRequired(() => Util.ShowMessage(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning));
        }

        public bool Confirm(string text, string caption)
        {
            // Runs the Yes/No box on the UI thread and returns true only for Yes.
            return this.InvokeIfRequired(() => Util.ShowMessage(text, caption,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
        }

        /// <summary>
        /// Runs an action for the caller on the UI thread: it is dropped once the control is
        /// disposed or disposing, run at once on the calling thread before a handle exists, and
        /// otherwise passed through InvokeIfRequired.
        /// </summary>
        public void InvokeOnUi(Action action)
        {
            if (IsDisposed || Disposing)
            {
                return;
            }
            if (!IsHandleCreated)
            {
                // No handle yet: run the action directly.
                action();
                return;
            }
            this.InvokeIfRequired(action);
        }
    }
}
