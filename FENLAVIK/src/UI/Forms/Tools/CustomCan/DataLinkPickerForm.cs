/*
 * Shows a modal, searchable list of the data links whose ViewInTree flag is set, sorted by name
 * ignoring case. The constructor takes the links once into allLinks. Each keystroke reruns
 * RefreshList, which rebuilds the list box from that snapshot and recomputes whether OK is
 * enabled. The OK button and a double-click both go through Commit, which stores the chosen link
 * and closes with DialogResult.OK. Cancel leaves SelectedLink null.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Model.Main;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Tools.CustomCan
{
    /// <summary>
    /// Searchable single-select list of data links, for browsing large channel sets.
    /// </summary>
    internal sealed class DataLinkPickerForm : Form
    {
        private readonly TextBox searchBox;
        private readonly ListBox linkList;
        private readonly Button okButton;
        private readonly Button cancelButton;

        /// <summary>
        /// Filled once in the constructor, so links added to the data model later only show up in a
        /// newly opened picker.
        /// </summary>
        private readonly List<DataLinkModel> allLinks;

        /// <summary>The link the user double-clicked or OK'ed with, or null on cancel.</summary>
        public DataLinkModel SelectedLink { get; private set; }

        public DataLinkPickerForm(IApplicationModel applicationModel, string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(380, 480);

            var searchLabel = new Label { Text = "Search:", Location = new Point(12, 15), Size = new Size(50, 15) };
            searchBox = new TextBox { Location = new Point(68, 12), Size = new Size(300, 23) };
            searchBox.TextChanged += (s, e) => RefreshList();

            linkList = new ListBox
            {
                Location = new Point(12, 44),
                Size = new Size(356, 380),
                IntegralHeight = false,
                DisplayMember = "Name"  // shows the link's Name property, not its ToString()
            };
            // Keeps OK disabled while nothing is selected, so the button never reaches Commit with
            // a null item.
            linkList.SelectedIndexChanged += (s, e) => okButton.Enabled = linkList.SelectedItem != null;
            linkList.DoubleClick += (s, e) => { if (linkList.SelectedItem != null) Commit(); };

            okButton = new Button { Text = "OK", Location = new Point(212, 440), Size = new Size(75, 28), Enabled = false };
            okButton.Click += (s, e) => Commit();
            cancelButton = new Button { Text = "Cancel", Location = new Point(293, 440), Size = new Size(75, 28), DialogResult = DialogResult.Cancel };

            Controls.Add(searchLabel);
            Controls.Add(searchBox);
            Controls.Add(linkList);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            // With no device data model the list is empty and OK stays disabled.
            allLinks = applicationModel.DeviceDataModel == null
                ? new List<DataLinkModel>()
                : applicationModel.DeviceDataModel.AllDataLinks.Values
                    .Where(link => link.ViewInTree)
                    .OrderBy(link => link.Name, StringComparer.InvariantCultureIgnoreCase)
                    .ToList();
            // Must run after allLinks is assigned, because RefreshList enumerates it.
            RefreshList();
        }

        private void RefreshList()
        {
            // The filter is a trimmed substring match that ignores case: "rpm" keeps "Engine RPM",
            // and an empty filter shows every link.
            string filter = searchBox.Text.Trim();
            linkList.BeginUpdate();
            // Clearing drops the current selection, so each filter change makes the user pick
            // again; the last step below disables OK to match.
            linkList.Items.Clear();
            foreach (var link in allLinks)
            {
                if (filter.Length == 0 || link.Name.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    linkList.Items.Add(link);
            }
            linkList.EndUpdate();
            okButton.Enabled = linkList.SelectedItem != null;
        }

        private void Commit()
        {
            // Both callers arrive here only with a non-null selection.
            SelectedLink = (DataLinkModel)linkList.SelectedItem;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
