/*
 * Shows a dialog that lists layouts for a given screen size, preselects one, and on acceptance
 * makes the chosen layout current through the layout manager model. The constructor reads the
 * layouts once, then builds the controls, fills the rows, selects a row and refreshes the summary,
 * in that order, since each step uses what the one before set up. Selection changes drive the
 * summary text and whether Apply is enabled. Apply and Cancel may both write the checkbox choice
 * to application settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.Properties;
using FENLAVIK.UI.Model.Layout;
using FENLAVIK.UI.Model.Main;

namespace FENLAVIK.UI.Forms.View
{
    /// <summary>
    /// Closes with OK through the Apply button's DialogResult, or with Cancel through the Cancel
    /// button or the Escape key.
    /// </summary>
    public class LayoutResolutionSelector : Form
    {
        private readonly IApplicationModel applicationModel;
        private readonly Size screenSize;
        /// <summary>
        /// Built once in the constructor; each list row keeps a reference to one of these entries
        /// in its Tag.
        /// </summary>
        private readonly List<LayoutDisplayInfo> layouts;
        private ListView layoutsList;
        private Label headingLabel;
        private Label screenLabel;
        private Label summaryLabel;
        private CheckBox dontShowAgainCheckBox;
        private Button applyButton;
        private Button cancelButton;
        /// <summary>
        /// Tag always holds the LayoutDisplayInfo set in PopulateLayouts; MultiSelect is off, so at
        /// most one row is selected.
        /// </summary>
        private LayoutDisplayInfo SelectedLayoutInfo => layoutsList.SelectedItems.Count == 0
            ? null
            : layoutsList.SelectedItems[0].Tag as LayoutDisplayInfo;

        public LayoutResolutionSelector(IApplicationModel applicationModel, Size screenSize)
        {
            this.applicationModel = applicationModel;
            this.screenSize = screenSize;
            layouts = LayoutDisplayInfo.Create(applicationModel.LayoutManagerModel.ReadLayouts().Values,
                applicationModel.DefaultLayoutFileName, screenSize);

            // Must run before PopulateLayouts and UpdateSelectionSummary, which use layoutsList,
            // applyButton and summaryLabel; those fields are null until this creates them.
            InitializeComponent();
            PopulateLayouts();
            SelectRecommendedLayout();
            // Runs after selection because SelectedIndexChanged may not fire for the preselected
            // row; without it the summary stays empty and Apply keeps the state PopulateLayouts
            // gave it.
            UpdateSelectionSummary();
        }

        /// <summary>
        /// Lays the form out as a five-row grid: heading, detected size, the list taking all
        /// leftover height, summary, and a footer with the checkbox and buttons. The button panel
        /// flows right to left, so Apply, added first, sits rightmost. AcceptButton and
        /// CancelButton map Enter and Escape to the two buttons.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "Choose Display Layout";
            StartPosition = FormStartPosition.CenterScreen;
            MinimumSize = new Size(720, 500);
            Size = new Size(760, 540);
            BackColor = Theme.Canvas;
            ForeColor = Theme.TextPrimary;
            Font = Theme.UiFont(8.75f, FontStyle.Regular);
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            MaximizeBox = false;

            var root = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1,
                RowCount = 5,
                Padding = new Padding(16),
                BackColor = Theme.Canvas
            };
            root.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            root.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            root.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            root.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            root.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            headingLabel = new Label
            {
                AutoSize = true,
                Dock = DockStyle.Fill,
                Text = "Choose a layout for this display",
                Font = Theme.UiBoldFont(14f),
                ForeColor = Theme.TextPrimary,
                Margin = new Padding(0, 0, 0, 4)
            };

            screenLabel = new Label
            {
                AutoSize = true,
                Dock = DockStyle.Fill,
                Text = $"Detected primary display: {screenSize.Width}x{screenSize.Height}",
                ForeColor = Theme.TextSecondary,
                Margin = new Padding(0, 0, 0, 12)
            };

            layoutsList = new ListView
            {
                Dock = DockStyle.Fill,
                View = System.Windows.Forms.View.Details,
                FullRowSelect = true,
                HideSelection = false,
                MultiSelect = false,
                BorderStyle = BorderStyle.FixedSingle,
                BackColor = Theme.Surface,
                ForeColor = Theme.TextPrimary,
                Font = Theme.UiFont(8.75f, FontStyle.Regular),
                UseCompatibleStateImageBehavior = false
            };
            layoutsList.Columns.Add("Layout", 250);
            layoutsList.Columns.Add("Resolution", 110);
            layoutsList.Columns.Add("Source", 90);
            layoutsList.Columns.Add("Status", 190);
            layoutsList.SelectedIndexChanged += (sender, args) => UpdateSelectionSummary();

            summaryLabel = new Label
            {
                AutoSize = false,
                Dock = DockStyle.Fill,
                Height = 44,
                ForeColor = Theme.TextSecondary,
                BackColor = Theme.SurfaceHeader,
                Padding = new Padding(10, 6, 10, 6),
                Margin = new Padding(0, 12, 0, 8)
            };

            var footer = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 1,
                BackColor = Theme.Canvas,
                AutoSize = true
            };
            footer.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            footer.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            dontShowAgainCheckBox = new CheckBox
            {
                AutoSize = true,
                Text = "Don't show this again",
                ForeColor = Theme.TextSecondary,
                Margin = new Padding(0, 8, 8, 0)
            };

            var buttons = new FlowLayoutPanel
            {
                AutoSize = true,
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.RightToLeft,
                WrapContents = false,
                Margin = new Padding(0)
            };

            applyButton = new Button
            {
                Text = "Use Layout",
                DialogResult = DialogResult.OK,
                Size = new Size(112, 32),
                Margin = new Padding(8, 0, 0, 0)
            };
            applyButton.Click += ApplyButton_Click;
            ThemeApplicator.ApplyButton(applyButton, false);

            cancelButton = new Button
            {
                Text = "Cancel",
                DialogResult = DialogResult.Cancel,
                Size = new Size(88, 32),
                Margin = new Padding(8, 0, 0, 0)
            };
            cancelButton.Click += CancelButton_Click;
            ThemeApplicator.ApplyButton(cancelButton, false);

            buttons.Controls.Add(applyButton);
            buttons.Controls.Add(cancelButton);
            footer.Controls.Add(dontShowAgainCheckBox, 0, 0);
            footer.Controls.Add(buttons, 1, 0);

            root.Controls.Add(headingLabel, 0, 0);
            root.Controls.Add(screenLabel, 0, 1);
            root.Controls.Add(layoutsList, 0, 2);
            root.Controls.Add(summaryLabel, 0, 3);
            root.Controls.Add(footer, 0, 4);

            Controls.Add(root);
            AcceptButton = applyButton;
            CancelButton = cancelButton;
        }

        private void PopulateLayouts()
        {
            // BeginUpdate and EndUpdate batch the row changes so the list repaints once; Clear
            // stops a second call from duplicating rows.
            layoutsList.BeginUpdate();
            layoutsList.Items.Clear();

            foreach (var layout in layouts)
            {
                // The Tag lets SelectedLayoutInfo map a selected row back to its entry.
                var item = new ListViewItem(layout.Name)
                {
                    Tag = layout
                };
                // Sub-items must follow the column order set in InitializeComponent: Resolution,
                // Source, Status.
                item.SubItems.Add(layout.ResolutionText);
                item.SubItems.Add(layout.SourceText);
                item.SubItems.Add(StatusText(layout));

                // Recommended wins the row colour when a layout is both recommended and current;
                // the Status column still shows both.
                if (layout.IsRecommended)
                {
                    item.BackColor = Theme.AccentTelemetrySoft;
                }
                else if (layout.IsCurrent)
                {
                    item.BackColor = Theme.SurfaceRaised;
                }

                layoutsList.Items.Add(item);
            }

            layoutsList.EndUpdate();
            // An empty list leaves nothing to apply; UpdateSelectionSummary later decides the
            // state from the actual selection.
            applyButton.Enabled = layoutsList.Items.Count > 0;
        }

        private static string StatusText(LayoutDisplayInfo layout)
        {
            var statusParts = new List<string>();
            if (layout.IsRecommended)
            {
                statusParts.Add("Recommended");
            }

            if (layout.IsCurrent)
            {
                statusParts.Add("Current");
            }

            // A layout that is neither gives an empty status; one that is both reads "Recommended,
            // Current".
            return string.Join(", ", statusParts);
        }

        private void SelectRecommendedLayout()
        {
            // Falls back to the first row when no layout is recommended; stays null only when the
            // list is empty, leaving Apply disabled.
            var recommendedItem = layoutsList.Items.Cast<ListViewItem>()
                .FirstOrDefault(row => ((LayoutDisplayInfo) row.Tag).IsRecommended)
                ?? layoutsList.Items.Cast<ListViewItem>().FirstOrDefault();

            if (recommendedItem != null)
            {
                recommendedItem.Selected = true;
                recommendedItem.Focused = true;
                // Scrolls the list so the preselected row is visible even when it lies below the
                // visible area.
                recommendedItem.EnsureVisible();
            }
        }

        /// <summary>
        /// Runs on every selection change and once from the constructor. It sets Apply's enabled
        /// state from the current selection.
        /// </summary>
        private void UpdateSelectionSummary()
        {
            var selectedLayout = SelectedLayoutInfo;
            if (selectedLayout == null)
            {
                summaryLabel.Text = "Select a layout to continue.";
                applyButton.Enabled = false;
                return;
            }

            applyButton.Enabled = true;
            // A layout with an empty ResolutionText shows "No resolution in name". For name A,
            // resolution R and source S, the summary reads "A  |  R  |  S.", followed by the
            // recommendation sentence when it applies.
            var resolutionText = string.IsNullOrEmpty(selectedLayout.ResolutionText)
                ? "No resolution in name"
                : selectedLayout.ResolutionText;
            var recommendationText = selectedLayout.IsRecommended
                ? " This is the recommended layout for this display."
                : "";

            summaryLabel.Text = $"{selectedLayout.Name}  |  {resolutionText}  |  {selectedLayout.SourceText}." + recommendationText;
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            var selectedLayout = SelectedLayoutInfo;
            if (selectedLayout == null)
            {
                // The button's DialogResult is OK, so clearing it here keeps the form open when
                // nothing is selected instead of closing as accepted.
                DialogResult = DialogResult.None;
                return;
            }

            // The layout change happens before the setting is saved; the form then closes with OK
            // through the button's DialogResult.
            applicationModel.LayoutManagerModel.SetCurrentLayout(selectedLayout.Layout);
            SaveDontShowAgainIfChecked();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Cancel also honours the checkbox, so the dialog can be silenced without changing the
            // layout.
            SaveDontShowAgainIfChecked();
        }

        private void SaveDontShowAgainIfChecked()
        {
            if (dontShowAgainCheckBox.Checked)
            {
                // Only ever turns the start-up check off; leaving the box unticked never turns it
                // back on.
                Properties.Settings.Default.ResolutionWarningCheck = false;
                // Save writes the changed value out so it still holds when the application next
                // starts.
                Properties.Settings.Default.Save();
            }
        }
    }
}
