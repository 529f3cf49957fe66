using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Views.Presets;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Presets
{
    /// <summary>
    /// Preset library browser: a search box over a list of presets with their source, name and
    /// description. Double-clicking a preset or pressing Load asks to load it.
    /// </summary>
    public class PresetsForm : Form, IPresetsView
    {
        private readonly TextBox searchBox;
        private readonly ListView presetList;
        private readonly Button loadButton;
        private readonly Button closeButton;

        public IMessageBoxDialog DialogBuilder { get; private set; }

        public event EventHandler<string> SearchTextChanged;

        public event EventHandler<IPresetItem> LoadPreset;

        public PresetsForm()
        {
            Text = "Built-in library presets";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            ClientSize = new Size(620, 400);
            MinimumSize = new Size(420, 260);
            DialogBuilder = new ControlMessageBoxDialog(this);

            var searchLabel = new Label { Text = "Search:", Location = new Point(12, 15), Size = new Size(50, 15) };
            searchBox = new TextBox
            {
                Location = new Point(68, 12),
                Size = new Size(540, 23),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };
            searchBox.TextChanged += (s, e) => SearchTextChanged?.Invoke(this, searchBox.Text);

            presetList = new ListView
            {
                Location = new Point(12, 44),
                Size = new Size(596, 308),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                View = System.Windows.Forms.View.Details,
                FullRowSelect = true,
                MultiSelect = false,
                HideSelection = false
            };
            // The columns follow PresetItem's sub-items: source file, preset name, description.
            presetList.Columns.Add("Library", 140);
            presetList.Columns.Add("Preset", 180);
            presetList.Columns.Add("Description", 270);
            presetList.SelectedIndexChanged += (s, e) => loadButton.Enabled = SelectedItem != null;
            presetList.DoubleClick += (s, e) => RaiseLoadPreset();

            loadButton = new Button
            {
                Text = Strings.Load,
                Location = new Point(452, 362),
                Size = new Size(75, 28),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
                Enabled = false
            };
            loadButton.Click += (s, e) => RaiseLoadPreset();
            closeButton = new Button
            {
                Text = "Close",
                Location = new Point(533, 362),
                Size = new Size(75, 28),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right
            };
            closeButton.Click += (s, e) => Close();

            Controls.Add(searchLabel);
            Controls.Add(searchBox);
            Controls.Add(presetList);
            Controls.Add(loadButton);
            Controls.Add(closeButton);
            CancelButton = closeButton;
        }

        private IPresetItem SelectedItem
        {
            get { return presetList.SelectedItems.Count > 0 ? presetList.SelectedItems[0].Tag as IPresetItem : null; }
        }

        private void RaiseLoadPreset()
        {
            IPresetItem item = SelectedItem;
            if (item != null)
            {
                LoadPreset?.Invoke(this, item);
            }
        }

        public void ClearPresets()
        {
            this.InvokeIfRequired(() =>
            {
                presetList.Items.Clear();
                loadButton.Enabled = false;
            });
        }

        /// <summary>
        /// Replaces the whole list.
        /// </summary>
        public void SetPresets(IEnumerable<IPresetItem> items)
        {
            this.InvokeIfRequired(() =>
            {
                presetList.BeginUpdate();
                presetList.Items.Clear();
                AddItems(items);
                presetList.EndUpdate();
                loadButton.Enabled = SelectedItem != null;
            });
        }

        public void AddPreset(IPresetItem item)
        {
            AddPresets(new[] { item });
        }

        public void AddPresets(IEnumerable<IPresetItem> items)
        {
            this.InvokeIfRequired(() =>
            {
                presetList.BeginUpdate();
                AddItems(items);
                presetList.EndUpdate();
            });
        }

        public void RemovePreset(IPresetItem item)
        {
            RemovePresets(new[] { item });
        }

        public void RemovePresets(IEnumerable<IPresetItem> items)
        {
            this.InvokeIfRequired(() =>
            {
                foreach (IPresetItem item in items)
                {
                    if (item?.ListViewItem?.ListView == presetList)
                    {
                        presetList.Items.Remove(item.ListViewItem);
                    }
                }
                loadButton.Enabled = SelectedItem != null;
            });
        }

        public void CloseView()
        {
            this.InvokeIfRequired(() => Close());
        }

        /// <summary>
        /// Each item brings its own ListViewItem; the Tag leads back to the item. An item already
        /// in the list is not added twice.
        /// </summary>
        private void AddItems(IEnumerable<IPresetItem> items)
        {
            foreach (IPresetItem item in items)
            {
                if (item?.ListViewItem == null || item.ListViewItem.ListView != null)
                {
                    continue;
                }
                item.ListViewItem.Tag = item;
                presetList.Items.Add(item.ListViewItem);
            }
        }
    }
}
