namespace FENLAVIK.UI.Views.Faults
{
    /// <summary>
    /// One name, value and unit row from a fault snapshot; Category is left empty for data link
    /// rows.
    /// </summary>
    public class FaultFrameRow
    {
        /// <summary>
        /// Category (empty for data link rows).
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Parameter name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Engineering unit (e.g. °C, RPM, Hz, V, mA, Ω).
        /// </summary>
        public string Unit { get; set; }
    }
}
