using FENLAVIK.Models.Presets;
using System;

namespace FENLAVIK.UI.Model.Presets
{
    /// <summary>
    /// Presets offered for one data model, and how a chosen preset is applied to it.
    /// </summary>
    public abstract class PresetsViewModel<T> where T : FENLAVIK.Models.Data.DataModel
    {
        public IPresetsModel PresetsModel { get; private set; }

        public T DataModel { get; private set; }

        public PresetsViewModel(IPresetsModel presetsModel, T dataModel)
        {
            PresetsModel = presetsModel;
            DataModel = dataModel;
        }

        /// <summary>
        /// The presets compatible with the data model's id, each with its library.
        /// </summary>
        public Tuple<IPresets, IPreset>[] GetPresets()
        {
            return PresetsModel.GetPresets(DataModel.Id);
        }

        /// <summary>
        /// Applies the preset to the data model.
        /// </summary>
        public abstract void Load(IPreset preset);
    }
}
