using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Model.Layout;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.Config;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.View
{
    /// <summary>
    /// Lists the built-in and user widget layouts; switches to one, saves the one in use, or
    /// starts a new user layout from the default one.
    /// </summary>
    public class LayoutManager : Form
    {
        private readonly IApplicationModel applicationModel;
        private readonly ListView layoutsList;
        private readonly Button useButton;

        private LayoutDisplayInfo SelectedLayoutInfo => layoutsList.SelectedItems.Count == 0
            ? null
            : layoutsList.SelectedItems[0].Tag as LayoutDisplayInfo;

        public LayoutManager(IApplicationModel applicationModel)
        {
            this.applicationModel = applicationModel;

            Text = Strings.MainMenuLayoutManager.TrimEnd('.');
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            Size = new Size(640, 420);
            MinimumSize = new Size(480, 300);

            layoutsList = new ListView
            {
                Dock = DockStyle.Fill,
                View = System.Windows.Forms.View.Details,
                FullRowSelect = true,
                HideSelection = false,
                MultiSelect = false,
            };
            layoutsList.Columns.Add("Layout", 240);
            layoutsList.Columns.Add("Resolution", 100);
            layoutsList.Columns.Add("Source", 80);
            layoutsList.Columns.Add("Status", 160);
            layoutsList.SelectedIndexChanged += (sender, e) => useButton.Enabled = SelectedLayoutInfo != null;
            layoutsList.DoubleClick += (sender, e) => UseSelectedLayout();

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
            var closeButton = new Button { Text = "Close", AutoSize = true };
            useButton = new Button { Text = "Use layout", AutoSize = true, Enabled = false };
            var saveButton = new Button { Text = "Save current layout", AutoSize = true };
            var newButton = new Button { Text = "New layout...", AutoSize = true };
            closeButton.Click += (sender, e) => Close();
            useButton.Click += (sender, e) => UseSelectedLayout();
            saveButton.Click += (sender, e) => SaveCurrentLayout();
            newButton.Click += (sender, e) => NewLayout();
            buttons.Controls.AddRange(new Control[] { closeButton, useButton, saveButton, newButton });
            CancelButton = closeButton;

            Controls.Add(layoutsList);
            Controls.Add(buttons);

            PopulateLayouts();
        }

        private void PopulateLayouts()
        {
            // ReadLayouts lists the user folder, which may not exist yet.
            Directory.CreateDirectory(Defaults.MELAYOUTS_FOLDER_PATH);
            List<LayoutDisplayInfo> layouts = LayoutDisplayInfo.Create(
                applicationModel.LayoutManagerModel.ReadLayouts().Values,
                applicationModel.DefaultLayoutFileName,
                Screen.PrimaryScreen.Bounds.Size);

            layoutsList.BeginUpdate();
            layoutsList.Items.Clear();
            foreach (LayoutDisplayInfo layout in layouts)
            {
                var item = new ListViewItem(layout.Name) { Tag = layout };
                item.SubItems.Add(layout.ResolutionText);
                item.SubItems.Add(layout.SourceText);
                item.SubItems.Add(string.Join(", ", new[] { layout.CurrentText, layout.RecommendedText }.Where(text => text.Length > 0)));
                layoutsList.Items.Add(item);
            }
            layoutsList.EndUpdate();
            useButton.Enabled = false;
        }

        private void UseSelectedLayout()
        {
            LayoutDisplayInfo selected = SelectedLayoutInfo;
            if (selected == null)
            {
                return;
            }

            applicationModel.LayoutManagerModel.SetCurrentLayout(selected.Layout);
            PopulateLayouts();
        }

        private void SaveCurrentLayout()
        {
            WidgetLayout current = applicationModel.WidgetLayout;
            if (current == null)
            {
                MessageBox.Show(this, "No layout is in use.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            current.Save();
            PopulateLayouts();
        }

        /// <summary>
        /// The new layout is a copy of the default layout, written to the user layout folder under
        /// the given name.
        /// </summary>
        private void NewLayout()
        {
            var result = new InputBoxBuilder()
                .SetTitle("New layout")
                .SetText("Layout name:")
                .SetInput(string.Empty)
                .ShowDialog();
            if (result.DialogResult != DialogResult.OK)
            {
                return;
            }

            string name = (result.Result ?? string.Empty).Trim();
            if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                MessageBox.Show(this, "Enter a name that can be used as a file name.", Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string path = Path.Combine(Defaults.MELAYOUTS_FOLDER_PATH, name + Defaults.MELAYOUTS_EXTENSION);
            if (File.Exists(path))
            {
                MessageBox.Show(this, "A layout with this name exists already.", Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            WidgetLayout layout = applicationModel.LayoutManagerModel.CreateLayout(path);
            if (layout == null)
            {
                MessageBox.Show(this, "The default layout was not found.", Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            layout.Save();
            PopulateLayouts();
        }
    }
}
