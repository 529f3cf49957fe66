using FENLAVIK.Models.Presets;
using System;

namespace FENLAVIK.UI.Model.Presets
{
    /// <summary>
    /// The preset libraries known to the application.
    /// </summary>
    public interface IPresetsModel
    {
        void AddPresets(IPresets presets);

        void RemovePresets(IPresets presets);

        /// <summary>
        /// The presets compatible with the data item id, each with its library.
        /// </summary>
        Tuple<IPresets, IPreset>[] GetPresets(ushort id);
    }
}
