/*
 * Applies a table preset to a TableModel by copying its two inputs and output and then saving.
 */
using FENLAVIK.Models.Data.Table;
using FENLAVIK.Models.Presets;
using System;

namespace FENLAVIK.UI.Model.Presets
{
    /// <summary>
    /// View model for presets of MEI table.
    /// </summary>
    public class TablePresetsViewModel : PresetsViewModel<TableModel>
    {
        /// <summary>
        /// Create instance and initialize the data model.
        /// </summary>
        public TablePresetsViewModel(IPresetsModel presetsModel, TableModel dataModel)
            : base(presetsModel, dataModel)
        {

        }

        /// <summary>
        /// Any preset that is not an ITablePreset throws ArgumentException before the model is
        /// changed.
        /// </summary>
        public override void Load(IPreset preset)
        {
            var presetTable = preset as ITablePreset;

            if (presetTable != null)
            {
                DataModel.SetTableElement(ElementType.INPUT_0, presetTable.Input0);
                DataModel.SetTableElement(ElementType.INPUT_1, presetTable.Input1);
                DataModel.SetTableElement(ElementType.OUTPUT, presetTable.Output);
                
                // Saved once, after all three elements are set.
                DataModel.Save();
            }
            else
            {
                throw new ArgumentException("Wrong preset type.");
            }
        }
    }
}
