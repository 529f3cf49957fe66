using FENLAVIK.Models.Data.Driver;

namespace FENLAVIK.UI.Model.Undo
{
    /// <summary>
    /// The information needed to undo / redo a value change made to a configuration param.
    /// </summary>
	public class ParamChange
    {
        public DriverModelParam Param;
        public float OldValue;
        public float NewValue;
        /// <summary>
        /// Copied from the param when the change is first captured, so later changes to the param's
        /// own flag do not alter this record.
        /// </summary>
        public bool RequiresReset;
    }
}
