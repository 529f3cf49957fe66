using FENLAVIK.Models.Data;

namespace FENLAVIK.UI.Model.Undo
{
    /// <summary>
    /// The information needed to undo / redo a value change made to an ushort array.
    /// </summary>
    public class UShortArrayChange
    {
        /// <summary>
        /// Index is the array position written back on replay; Array is matched by reference, so a
        /// reloaded array never matches an old change.
        /// </summary>
        public ObservableArray<ushort> Array;
        public int Index;
        public ushort OldValue;
        public ushort NewValue;
    }
}
