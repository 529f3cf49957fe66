using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Model.Presets;
using FENLAVIK.UI.Views.Presets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Controllers.Presets
{
    /// <summary>
    /// Fills a presets view with the presets compatible with a table, filters them by the search
    /// text and loads the chosen one into the table.
    /// </summary>
    public class PresetsController
    {
        public IPresetsView View { get; private set; }

        public PresetsViewModel<TableModel> Model { get; private set; }

        /// <summary>
        /// Every preset of the model, taken once; the search only filters this list.
        /// </summary>
        private List<PresetItem> Items { get; set; }

        public PresetsController(IPresetsView view, PresetsViewModel<TableModel> model)
        {
            View = view;
            Model = model;

            Items = Model.GetPresets().Select(preset => new PresetItem(preset.Item1, preset.Item2)).ToList();
            View.SetPresets(Items);

            View.SearchTextChanged += OnViewSearchTextChanged;
            View.LoadPreset += OnViewLoadPreset;
            View.Disposed += OnViewDisposed;
        }

        /// <summary>
        /// Case-insensitive match on any column: library, preset name or description. An empty
        /// text shows every preset.
        /// </summary>
        private void OnViewSearchTextChanged(object sender, string text)
        {
            string filter = (text ?? string.Empty).Trim();
            View.SetPresets(Items.Where(item => filter.Length == 0 || item.ListViewItem.SubItems
                .Cast<ListViewItem.ListViewSubItem>()
                .Any(subItem => subItem.Text.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) >= 0)));
        }

        /// <summary>
        /// The preset replaces the table's axes and values, so the user confirms first. The view
        /// closes after a successful load.
        /// </summary>
        private void OnViewLoadPreset(object sender, IPresetItem item)
        {
            if (!(item is PresetItem presetItem))
            {
                return;
            }

            string question = "Load preset \"" + presetItem.Preset.Name + "\" into " + Model.DataModel.Name + "?"
                + Environment.NewLine + "The table's current values will be replaced.";
            if (View.DialogBuilder.ShowQuestion(question, Strings.Load) != DialogResult.Yes)
            {
                return;
            }

            try
            {
                Model.Load(presetItem.Preset);
                View.CloseView();
            }
            catch (ArgumentException exception)
            {
                View.DialogBuilder.ShowError(exception.Message, Strings.Error);
            }
        }

        private void OnViewDisposed(object sender, EventArgs e)
        {
            View.SearchTextChanged -= OnViewSearchTextChanged;
            View.LoadPreset -= OnViewLoadPreset;
            View.Disposed -= OnViewDisposed;
        }
    }
}
