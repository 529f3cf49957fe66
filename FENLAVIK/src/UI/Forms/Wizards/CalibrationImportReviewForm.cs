using FENLAVIK.Models;
using FENLAVIK.UI.Model.Wizards.CalibrationImport;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Wizards
{
    /// <summary>
    /// Lists what an import from a calibration would change, one row per changed or blocked item,
    /// and lets the user tick the items to import. Ticks are written to the candidates' Selected
    /// flag; the caller applies the selected candidates when the dialog returns OK.
    /// </summary>
    public class CalibrationImportReviewForm : Form
    {
        private readonly CalibrationImportAnalysis analysis;
        private readonly ListView candidateList;
        private readonly Label summaryLabel;
        /// <summary>
        /// Set while the ticks are written from code, so ItemChecked does not write them back.
        /// </summary>
        private bool updatingChecks;

        public CalibrationImportReviewForm(CalibrationImportAnalysis analysis, DeviceDataModel target, DeviceDataModel source, string sourceName)
        {
            this.analysis = analysis ?? new CalibrationImportAnalysis();

            Text = "Import review - " + sourceName;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            ClientSize = new Size(860, 480);
            MinimumSize = new Size(560, 320);

            var headerLabel = new Label
            {
                Location = new Point(12, 10),
                Size = new Size(836, 34),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Text = "Calibration: " + sourceName + Environment.NewLine
                    + "Calibration DEF: " + DescribeVersion(source?.VersionInformation)
                    + "    Device DEF: " + DescribeVersion(target?.VersionInformation)
            };
            var mismatchLabel = new Label
            {
                Location = new Point(12, 46),
                Size = new Size(836, 18),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                ForeColor = Color.DarkOrange,
                Text = "The calibration was made for a different DEF. Check each item before importing it.",
                Visible = this.analysis.HasDefMismatch
            };

            candidateList = new ListView
            {
                Location = new Point(12, 68),
                Size = new Size(836, 356),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                View = System.Windows.Forms.View.Details,
                CheckBoxes = true,
                FullRowSelect = true,
                ShowItemToolTips = true
            };
            candidateList.Columns.Add("Group", 110);
            candidateList.Columns.Add("Item", 180);
            candidateList.Columns.Add("Current", 110);
            candidateList.Columns.Add("Imported", 110);
            candidateList.Columns.Add("Match", 80);
            candidateList.Columns.Add("Details", 220);
            candidateList.ItemCheck += CandidateList_ItemCheck;
            candidateList.ItemChecked += CandidateList_ItemChecked;

            summaryLabel = new Label
            {
                Location = new Point(12, 440),
                Size = new Size(300, 18),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left
            };

            var selectAllButton = CreateButton("Select all", 318);
            selectAllButton.Click += (s, e) => SetSelection(candidate => true);
            var selectNoneButton = CreateButton("Select none", 404);
            selectNoneButton.Click += (s, e) => SetSelection(candidate => false);
            var defaultsButton = CreateButton("Defaults", 490);
            defaultsButton.Click += (s, e) => SetSelection(candidate => candidate.SafeDefault);
            var importButton = CreateButton("Import", 692);
            importButton.DialogResult = DialogResult.OK;
            var cancelButton = CreateButton("Cancel", 773);
            cancelButton.DialogResult = DialogResult.Cancel;

            Controls.Add(headerLabel);
            Controls.Add(mismatchLabel);
            Controls.Add(candidateList);
            Controls.Add(summaryLabel);
            Controls.AddRange(new Control[] { selectAllButton, selectNoneButton, defaultsButton, importButton, cancelButton });
            AcceptButton = importButton;
            CancelButton = cancelButton;

            FillList();
            UpdateSummary();
        }

        private Button CreateButton(string text, int x)
        {
            return new Button
            {
                Text = text,
                Location = new Point(x, 436),
                Size = new Size(x >= 692 ? 75 : 80, 28),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right
            };
        }

        private static string DescribeVersion(DeviceDataInformationModel version)
        {
            if (version == null)
            {
                return "unknown";
            }

            return string.Join(" ", new[] { version.ProductName, version.ModelName, version.Version }.Where(part => !string.IsNullOrEmpty(part)));
        }

        /// <summary>
        /// Only items that change something or cannot be imported are listed; the others would
        /// import nothing. Items that cannot be imported are greyed and cannot be ticked.
        /// </summary>
        private void FillList()
        {
            updatingChecks = true;
            candidateList.BeginUpdate();
            foreach (CalibrationImportCandidate candidate in analysis.Candidates.Where(candidate => candidate.IsChanged || !candidate.Importable))
            {
                var item = new ListViewItem(new[]
                {
                    candidate.GroupName ?? candidate.Kind.ToString(),
                    candidate.DisplayName,
                    candidate.TargetValue ?? "",
                    candidate.SourceValue ?? "",
                    candidate.MatchType.ToString(),
                    candidate.Reason ?? candidate.Details ?? ""
                })
                {
                    Tag = candidate,
                    Checked = candidate.Importable && candidate.Selected,
                    ToolTipText = candidate.Details ?? candidate.Reason ?? ""
                };
                if (!candidate.Importable)
                {
                    item.ForeColor = SystemColors.GrayText;
                }
                candidateList.Items.Add(item);
            }
            candidateList.EndUpdate();
            updatingChecks = false;
        }

        private void CandidateList_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (candidateList.Items[e.Index].Tag is CalibrationImportCandidate candidate && !candidate.Importable)
            {
                e.NewValue = CheckState.Unchecked;
            }
        }

        private void CandidateList_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (updatingChecks)
            {
                return;
            }

            if (e.Item.Tag is CalibrationImportCandidate candidate)
            {
                candidate.Selected = e.Item.Checked && candidate.Importable;
                // A tick that ItemCheck could not refuse is taken back here.
                if (e.Item.Checked && !candidate.Importable)
                {
                    updatingChecks = true;
                    e.Item.Checked = false;
                    updatingChecks = false;
                }
                UpdateSummary();
            }
        }

        /// <summary>
        /// Applies the rule to every listed item that can be imported.
        /// </summary>
        private void SetSelection(Func<CalibrationImportCandidate, bool> selected)
        {
            updatingChecks = true;
            foreach (ListViewItem item in candidateList.Items)
            {
                if (item.Tag is CalibrationImportCandidate candidate && candidate.Importable)
                {
                    candidate.Selected = selected(candidate);
                    item.Checked = candidate.Selected;
                }
            }
            updatingChecks = false;
            UpdateSummary();
        }

        private void UpdateSummary()
        {
            summaryLabel.Text = analysis.SelectedCount + " of " + analysis.ImportableCount + " items selected, "
                + analysis.WarningCount + " warnings";
        }
    }
}
