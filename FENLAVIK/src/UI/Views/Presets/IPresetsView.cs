/*
 * Preset list view. The presenter clears, sets, adds and removes preset items one at a time or in
 * batches. The view reports search text changes and the preset the user chose to load.
 */
using System;
using System.Collections.Generic;
using FENLAVIK.UI.Views.MessageBoxes;

namespace FENLAVIK.UI.Views.Presets
{
    public interface IPresetsView
    {
        IMessageBoxDialog DialogBuilder { get; }

        event EventHandler<string> SearchTextChanged;

        event EventHandler<IPresetItem> LoadPreset;

        event EventHandler Disposed;

        void ClearPresets();

        void SetPresets(IEnumerable<IPresetItem> items);

        void AddPreset(IPresetItem item);

        void AddPresets(IEnumerable<IPresetItem> items);

        void RemovePreset(IPresetItem item);

        void RemovePresets(IEnumerable<IPresetItem> items);

        void CloseView();
    }
}
