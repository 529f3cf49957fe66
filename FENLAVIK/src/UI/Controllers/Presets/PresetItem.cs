/*
 * Wraps one preset as a three-column list row: the source file name without extension, the preset
 * name and the description. It keeps the preset and its parent collection next to the row.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using FENLAVIK.UI.Views.Presets;
using FENLAVIK.Models.Presets;

namespace FENLAVIK.UI.Controllers.Presets
{
    public class PresetItem : IPresetItem
    {
        public ListViewItem ListViewItem { get; private set; }

        public IPresets Presets { get; private set; }

        public IPreset Preset { get; private set; }

        public PresetItem(IPresets parent, IPreset preset)
        {
            var name = parent.Source.NameWithoutExtension;
            // A null name or description becomes an empty cell, and tabs and line breaks are
            // stripped, so "Warm\r\nTone" shows as "WarmTone".
            var presetName = Regex.Replace(preset.Name ?? string.Empty, @"\t|\n|\r", "");
            var description = Regex.Replace(preset.Description ?? string.Empty, @"\t|\n|\r", "");
            ListViewItem = new ListViewItem(new string[] { name, presetName, description });
            Preset = preset;
            Presets = parent;
        }
    }
}
