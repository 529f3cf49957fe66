using FENLAVIK.Models.Data;

namespace FENLAVIK.UI.Model.Undo
{
    /// <summary>
    /// The information needed to undo / redo a value change made to a float array.
    /// </summary>
	public class FloatArrayChange
    {
        /// <summary>
        /// Index is the array position written back on replay; Array is matched by reference, so a
        /// reloaded array never matches an old change.
        /// </summary>
        public ObservableArray<float> Array;
        public int Index;
        public float OldValue;
        public float NewValue;
    }
}
