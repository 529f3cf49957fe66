/*
 * A dialog over a LiveDashPanelModel. Each button calls a model method with the list's selected
 * index. The model's ChannelsChanged event then redraws the list and tries to keep the selection.
 * The rows match model.Channels by index, and every handler relies on that. The constructor
 * subscribes to the event, and Dispose removes the subscription.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Model.Main.LiveDash;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Main.LiveDash
{
    /// <summary>
    /// Edits the live dash cards of the current DEF: add, remove, reorder, large card and reset.
    /// Every edit goes to the model, and the list is rebuilt from the model's channels after each
    /// change.
    /// </summary>
    public class LiveDashEditorForm : Form
    {
        private readonly LiveDashPanelModel model;
        /// <summary>
        /// With IntegralHeight off, the list fills its docked area exactly instead of shrinking to
        /// whole rows.
        /// </summary>
        private readonly ListBox cardList = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        /// <summary>
        /// DropDownList lets the user pick only a listed link and never type free text.
        /// </summary>
        private readonly ComboBox dataLinkComboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button upButton = new Button { Text = "Move up", Dock = DockStyle.Top };
        private readonly Button downButton = new Button { Text = "Move down", Dock = DockStyle.Top };
        private readonly Button largeButton = new Button { Text = "Large card", Dock = DockStyle.Top };
        private readonly Button removeButton = new Button { Text = "Remove", Dock = DockStyle.Top };

        public LiveDashEditorForm(LiveDashPanelModel model)
        {
            this.model = model;
            Text = "Edit Live Dash";
            ClientSize = new Size(440, 340);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            BackColor = Theme.ApplicationBackColour;
            ForeColor = Theme.ForeTextColor;

            var resetButton = new Button { Text = "Reset", Dock = DockStyle.Bottom };
            var closeButton = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            var buttonPanel = new Panel { Dock = DockStyle.Right, Width = 110, Padding = new Padding(6, 0, 0, 0) };
            // Docked controls are laid out from the last one added back to the first. So Close
            // sits below Reset at the bottom, and the top group reads Move up, Move down, Remove,
            // Large card.
            buttonPanel.Controls.AddRange(new Control[] { largeButton, removeButton, downButton, upButton, resetButton, closeButton });

            var addButton = new Button { Text = "Add card", Dock = DockStyle.Right, Width = 110 };
            var addPanel = new Panel { Dock = DockStyle.Bottom, Height = 30, Padding = new Padding(0, 6, 0, 0) };
            addPanel.Controls.Add(dataLinkComboBox);
            addPanel.Controls.Add(addButton);

            var content = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8) };
            content.Controls.Add(cardList);
            content.Controls.Add(buttonPanel);
            // The list is added first, so it is docked last and fills whatever space the button
            // and add panels leave.
            content.Controls.Add(addPanel);
            Controls.Add(content);
            ThemeApplicator.ApplyControlTree(this);
            // Escape clicks Close, whose OK result closes the dialog.
            CancelButton = closeButton;

            // Links are offered sorted by category, then by name, as in the dash's own picker.
            dataLinkComboBox.DisplayMember = nameof(DataLinkModel.Name);
            // Null links are skipped. Categories sort by their text, not their numeric value.
            dataLinkComboBox.Items.AddRange(model.AvailableDataLinks
                .Where(link => link != null)
                .OrderBy(link => link.Category.ToString())
                .ThenBy(link => link.Name)
                .ToArray<object>());

            addButton.Click += (sender, e) =>
            {
                if (dataLinkComboBox.SelectedItem is DataLinkModel dataLink) model.AddCard(dataLink);
            };
            upButton.Click += (sender, e) => Move(-1);
            downButton.Click += (sender, e) => Move(1);
            largeButton.Click += (sender, e) =>
            {
                int index = cardList.SelectedIndex;
                // Toggles the card between large and normal.
                if (index >= 0) model.SetProminent(index, !model.Channels[index].Prominent);
            };
            removeButton.Click += (sender, e) =>
            {
                if (cardList.SelectedIndex >= 0) model.RemoveCard(cardList.SelectedIndex);
            };
            resetButton.Click += (sender, e) =>
            {
                if (MessageBox.Show(this, "Reset the live dash cards for this DEF?", "Reset Live Dash", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    model.ResetCurrentDefToDefault();
                }
            };
            cardList.SelectedIndexChanged += (sender, e) => UpdateButtons();

            model.ChannelsChanged += Model_ChannelsChanged;
            // Starting with -1 means nothing is selected, so the selection buttons begin disabled.
            RefreshCards(-1);
        }

        private void Move(int delta)
        {
            int index = cardList.SelectedIndex;
            if (index < 0) return;
            // If the model raises ChannelsChanged synchronously, the list has already been rebuilt
            // with the old index selected. The line below moves the selection onto the card.
            model.MoveCard(index, delta);
            // The moved card stays selected at its new place.
            cardList.SelectedIndex = Math.Max(-1, Math.Min(cardList.Items.Count - 1, index + delta));
        }

        /// <summary>
        /// The event may arrive on another thread. BeginInvoke queues the rebuild on the UI thread,
        /// and the selected index is read there.
        /// </summary>
        private void Model_ChannelsChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => RefreshCards(cardList.SelectedIndex)));
            }
            else
            {
                RefreshCards(cardList.SelectedIndex);
            }
        }

        private void RefreshCards(int selectedIndex)
        {
            cardList.BeginUpdate();
            cardList.Items.Clear();
            foreach (LiveDashChannel channel in model.Channels)
            {
                cardList.Items.Add(channel.Definition.Title + (channel.Prominent ? " (large)" : string.Empty));
            }
            cardList.EndUpdate();
            // The old selection is clamped to the new length. If the last of 4 cards (index 3) is
            // removed, min(3, 2) selects the new last card. An empty list gives -1, which means no
            // selection.
            cardList.SelectedIndex = Math.Min(selectedIndex, cardList.Items.Count - 1);
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            // Up needs a card above and Down needs one below. With 3 cards, index 0 enables only
            // Down and index 2 enables only Up.
            int index = cardList.SelectedIndex;
            upButton.Enabled = index > 0;
            downButton.Enabled = index >= 0 && index < cardList.Items.Count - 1;
            largeButton.Enabled = index >= 0;
            removeButton.Enabled = index >= 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes so the model's event no longer references or calls this form once
                // it is disposed.
                model.ChannelsChanged -= Model_ChannelsChanged;
            }
            base.Dispose(disposing);
        }
    }
}
