/*
 * Shows picker items in a scrolling list grouped under category headers, narrows them by typed
 * text and, when enabled, by 1D or 2D table kind, and raises ItemSelected when a row is clicked.
 * The constructor builds a search box, a strip of filter buttons and a results panel, then hands
 * the items to SetItems. Every text change, filter click or SetItems call runs RebuildResults,
 * which reads the shared items list and tableFilter field and recreates all rows. Rows take their
 * width from RowWidth and are resized whenever the results panel resizes. Escape in the search box
 * raises RequestClose rather than closing anything itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.UI.Component.Widgets
{
    /// <summary>
    /// Searchable popup for selecting a Def item.
    /// </summary>
    public class DefItemPickerPopup : UserControl
    {
        /// <summary>
        /// Selects which rows MatchesTableFilter lets through; it is ignored entirely when
        /// showTableFilters is false.
        /// </summary>
        private enum TableFilter
        {
            All,
            OneD,
            TwoD,
        }

        private readonly TextBox searchBox;
        private readonly FlowLayoutPanel resultsPanel;
        private readonly FlowLayoutPanel filterPanel;
        private readonly Button allButton;
        private readonly Button oneDButton;
        private readonly Button twoDButton;
        private readonly string emptyText;
        private readonly bool showTableFilters;

        /// <summary>
        /// Kept sorted by category, then name, with nulls removed; SetItems replaces the whole
        /// list.
        /// </summary>
        private List<DefPickerItem> items = new List<DefPickerItem>();
        /// <summary>
        /// Survives SetItems calls, so a chosen 1D or 2D filter stays applied to new contents.
        /// </summary>
        private TableFilter tableFilter = TableFilter.All;

        /// <summary>Raised when the user chooses an item.</summary>
        public event EventHandler<DefPickerItem> ItemSelected;

        /// <summary>Raised when the user presses Escape from the search box.</summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// Creates a picker popup.
        /// </summary>
        public DefItemPickerPopup(IEnumerable<DefPickerItem> pickerItems, string emptyText, bool showTableFilters)
        {
            // Shown only when there are no items at all; a search that filters everything out
            // shows "No matching items" instead.
            this.emptyText = emptyText ?? "No DEF items loaded";
            this.showTableFilters = showTableFilters;

            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Size = new Size(380, 440);
            MinimumSize = new Size(300, 260);
            Padding = new Padding(8);
            BackColor = Theme.Surface;
            ForeColor = Theme.TextPrimary;

            searchBox = new TextBox
            {
                Dock = DockStyle.Top,
                Height = 24,
                BorderStyle = BorderStyle.FixedSingle,
                BackColor = Theme.SurfaceInput,
                ForeColor = Theme.TextOnLight,
                Font = Theme.UiFont(8.75f, FontStyle.Regular),
                Margin = new Padding(0, 0, 0, 6),
            };
            searchBox.TextChanged += (sender, e) => RebuildResults();
            searchBox.KeyDown += SearchBox_KeyDown;

            allButton = BuildFilterButton("All", TableFilter.All);
            oneDButton = BuildFilterButton("1D", TableFilter.OneD);
            twoDButton = BuildFilterButton("2D", TableFilter.TwoD);

            // When filters are off, the strip has zero height and is hidden, so the results sit
            // directly under the search box.
            filterPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                Height = showTableFilters ? 28 : 0,
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = false,
                Visible = showTableFilters,
                BackColor = Theme.Surface,
                Margin = Padding.Empty,
                Padding = new Padding(0, 5, 0, 4),
            };
            filterPanel.Controls.Add(allButton);
            filterPanel.Controls.Add(oneDButton);
            filterPanel.Controls.Add(twoDButton);

            resultsPanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                BackColor = Theme.Surface,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
            };
            // Keeps every row as wide as the panel after the popup is resized.
            resultsPanel.Resize += (sender, e) => ResizeRows();

            // Adding the fill panel first and the search box last makes the search box dock at the
            // very top and the filter strip below it, with the results taking the remaining space.
            Controls.Add(resultsPanel);
            Controls.Add(filterPanel);
            Controls.Add(searchBox);

            // The first rebuild also paints the filter buttons in their initial state.
            SetItems(pickerItems);
        }

        /// <summary>
        /// Moves keyboard focus to the search field.
        /// </summary>
        public void FocusSearch()
        {
            searchBox.Focus();
            // Selecting the existing query lets the next keystroke replace it instead of
            // appending.
            searchBox.SelectAll();
        }

        /// <summary>
        /// Replaces the picker contents while preserving the current search text.
        /// </summary>
        public void SetItems(IEnumerable<DefPickerItem> pickerItems)
        {
            // A null sequence becomes an empty list. The search text is left untouched, so the
            // current query is reapplied to the new items.
            items = (pickerItems ?? Enumerable.Empty<DefPickerItem>())
                .Where(item => item != null)
                .OrderBy(item => item.Category)
                .ThenBy(item => item.Name)
                .ToList();
            RebuildResults();
        }

        /// <summary>
        /// Each button carries its filter value in Tag, so all three can share the same click
        /// logic.
        /// </summary>
        private Button BuildFilterButton(string text, TableFilter filter)
        {
            Button button = new Button
            {
                Text = text,
                Width = 48,
                Height = 21,
                Margin = new Padding(0, 0, 5, 0),
                FlatStyle = FlatStyle.Flat,
                Font = Theme.UiBoldFont(7.5f),
                ForeColor = Theme.TextSecondary,
                BackColor = Theme.SurfaceSunken,
                Tag = filter,
            };
            button.FlatAppearance.BorderColor = Theme.BorderSubtle;
            button.FlatAppearance.MouseOverBackColor = Theme.AccentTelemetrySoft;
            button.FlatAppearance.MouseDownBackColor = Theme.AccentSelection;
            button.Click += (sender, e) =>
            {
                // Reads back the TableFilter value stored in Tag by BuildFilterButton.
                tableFilter = (TableFilter)((Button)sender).Tag;
                UpdateFilterButtons();
                RebuildResults();
            };

            return button;
        }

        /// <summary>
        /// Mono's ContainerControl offers every key to all ToolStripMenuItems, which cast the
        /// search box's top-level control (the drop-down, not a Form) to Form and throw; there no
        /// key is a command key here.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The presence of the Mono.Runtime type identifies Mono, where this returns false; on
            // other runtimes the base handling applies.
            return Type.GetType("Mono.Runtime") == null && base.ProcessCmdKey(ref msg, keyData);
        }

        private void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Escape)
            {
                return;
            }

            // Marking the key handled and suppressing the key press keeps Escape from also being
            // processed by the text box.
            e.Handled = true;
            e.SuppressKeyPress = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateFilterButtons()
        {
            UpdateFilterButton(allButton, tableFilter == TableFilter.All);
            UpdateFilterButton(oneDButton, tableFilter == TableFilter.OneD);
            UpdateFilterButton(twoDButton, tableFilter == TableFilter.TwoD);
        }

        private static void UpdateFilterButton(Button button, bool active)
        {
            button.BackColor = active ? Theme.AccentSelection : Theme.SurfaceSunken;
            button.ForeColor = active ? Theme.TextPrimary : Theme.TextSecondary;
        }

        /// <summary>
        /// The query is trimmed and lowercased once, so " Boost " becomes "boost" and matches an
        /// item named "Boost Target". The old rows are then disposed and new ones built: one header
        /// per category, followed by that category's items.
        /// </summary>
        private void RebuildResults()
        {
            UpdateFilterButtons();

            string filter = (searchBox.Text ?? string.Empty).Trim().ToLowerInvariant();
            List<DefPickerItem> matching = items
                .Where(item => MatchesFilter(item, filter))
                .Where(MatchesTableFilter)
                .ToList();

            resultsPanel.SuspendLayout();
            // The rows are copied out before clearing, because disposing them while enumerating
            // the live collection would change it mid-loop, and Clear alone does not dispose them.
            List<Control> oldRows = resultsPanel.Controls.Cast<Control>().ToList();
            resultsPanel.Controls.Clear();
            foreach (Control oldRow in oldRows)
            {
                oldRow.Dispose();
            }

            if (matching.Count == 0)
            {
                // This distinguishes an empty source list from a query that matched nothing.
                resultsPanel.Controls.Add(CreateEmptyRow(items.Count == 0 ? emptyText : "No matching items"));
            }
            else
            {
                // GroupBy keeps the name order within each group from SetItems, while OrderBy
                // sorts the groups by category.
                foreach (IGrouping<string, DefPickerItem> group in matching.GroupBy(item => item.Category).OrderBy(group => group.Key))
                {
                    resultsPanel.Controls.Add(CreateCategoryRow(group.Key));
                    foreach (DefPickerItem item in group)
                    {
                        resultsPanel.Controls.Add(CreateItemRow(item));
                    }
                }
            }

            ResizeRows();
            resultsPanel.ResumeLayout();
        }

        private bool MatchesTableFilter(DefPickerItem item)
        {
            // With the filter strip hidden, every item passes whatever tableFilter holds.
            if (!showTableFilters || tableFilter == TableFilter.All)
            {
                return true;
            }

            // Items with neither flag set, such as data links or CSV columns, are excluded under
            // either the 1D or the 2D filter.
            return tableFilter == TableFilter.OneD ? item.Is1DTable : item.Is2DTable;
        }

        private static bool MatchesFilter(DefPickerItem item, string filter)
        {
            // An empty or whitespace query matches everything. Any one of the four fields
            // containing the query is enough for a match.
            return string.IsNullOrWhiteSpace(filter)
                || Contains(item.Name, filter)
                || Contains(item.Category, filter)
                || Contains(item.Metadata, filter)
                || Contains(item.SearchText, filter);
        }

        private static bool Contains(string value, string filter)
        {
            // Only the value is lowercased here because the caller has already lowercased the
            // filter; null fields count as empty and match only an empty filter.
            return (value ?? string.Empty).ToLowerInvariant().Contains(filter);
        }

        private Control CreateCategoryRow(string text)
        {
            return new Label
            {
                AutoSize = false,
                Height = 24,
                Width = RowWidth(),
                Margin = new Padding(0, 8, 0, 2),
                Padding = new Padding(6, 5, 6, 0),
                Text = text,
                BackColor = Theme.SurfaceHeader,
                ForeColor = Theme.LiveDashAccent,
                Font = Theme.UiBoldFont(8f),
            };
        }

        private Control CreateEmptyRow(string text)
        {
            return new Label
            {
                AutoSize = false,
                Height = 34,
                Width = RowWidth(),
                Margin = new Padding(0, 8, 0, 0),
                Padding = new Padding(8),
                Text = text,
                BackColor = Theme.Surface,
                ForeColor = Theme.TextMuted,
                Font = Theme.UiFont(8.5f, FontStyle.Regular),
            };
        }

        private Control CreateItemRow(DefPickerItem item)
        {
            Panel panel = new Panel
            {
                Height = 34,
                Width = RowWidth(),
                Margin = new Padding(0, 0, 0, 1),
                Padding = new Padding(8, 3, 8, 3),
                BackColor = Theme.SurfaceSunken,
                Cursor = Cursors.Hand,
                Tag = item,
            };

            Label nameLabel = new Label
            {
                AutoSize = false,
                Dock = DockStyle.Fill,
                Text = item.Name,
                ForeColor = Theme.TextPrimary,
                BackColor = Color.Transparent,
                Font = Theme.UiFont(8.5f, FontStyle.Regular),
                TextAlign = ContentAlignment.MiddleLeft,
            };
            Label metadataLabel = new Label
            {
                AutoSize = false,
                Dock = DockStyle.Right,
                Width = 86,
                Text = item.Metadata,
                ForeColor = Theme.TextMuted,
                BackColor = Color.Transparent,
                Font = Theme.UiFont(7.5f, FontStyle.Regular),
                TextAlign = ContentAlignment.MiddleRight,
            };

            panel.Controls.Add(nameLabel);
            panel.Controls.Add(metadataLabel);
            // Both labels cover the panel, so they need the same click and hover wiring, or clicks
            // on the text would never select the item.
            WireSelection(panel, item);
            WireSelection(nameLabel, item);
            WireSelection(metadataLabel, item);

            return panel;
        }

        private void WireSelection(Control control, DefPickerItem item)
        {
            control.Click += (sender, e) => ItemSelected?.Invoke(this, item);
            // Moving the pointer from the panel onto a child label fires the panel's MouseLeave
            // and then the label's MouseEnter, so the row ends up highlighted again.
            control.MouseEnter += (sender, e) => SetRowBackColor(control, Theme.SurfaceRaised);
            control.MouseLeave += (sender, e) => SetRowBackColor(control, Theme.SurfaceSunken);
        }

        private static void SetRowBackColor(Control control, Color color)
        {
            Control row = control;
            // Walks up the parent chain to the row panel, identified by its DefPickerItem tag, so
            // hovering a label recolors the whole row; if no ancestor is tagged, nothing changes.
            while (row != null && !(row.Tag is DefPickerItem))
            {
                row = row.Parent;
            }

            if (row != null)
            {
                row.BackColor = color;
            }
        }

        private void ResizeRows()
        {
            foreach (Control control in resultsPanel.Controls)
            {
                control.Width = RowWidth();
            }
        }

        private int RowWidth()
        {
            // Leaves room for a vertical scrollbar plus 4 pixels. For example, a client width of
            // 364 with a 17-pixel scrollbar gives rows 343 wide; below 261 the rows stay at 240
            // and overflow the panel.
            return Math.Max(240, resultsPanel.ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 4);
        }
    }
}
