using FENLAVIK.Models.Data.Faults;

namespace FENLAVIK.UI.Views.Faults
{
    /// <summary>
    /// One row of the fault summary table, one per fault code.
    /// </summary>
    public class FaultSummaryRow
    {
        /// <summary>
        /// Fault code
        /// </summary>
        public ushort Code { get; set; }

        /// <summary>
        /// Fault code name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Kind
        /// </summary>
        public FaultKind Kind { get; set; }

        /// <summary>
        /// Severity
        /// </summary>
        public FaultSeverity Severity { get; set; }

        /// <summary>
        /// Current state computed client-side from the device's
        /// current active snapshot and the host's MIL lamp state.
        /// </summary>
        public FaultState State { get; set; }

        /// <summary>
        /// Whether the the fault is currently active
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Occurrences (events)
        /// </summary>
        public uint Count { get; set; }

        /// <summary>
        /// Accumulated duration seconds
        /// </summary>
        public uint Lifetime { get; set; }

        /// <summary>
        /// Timestamp (formatted) when the fault was first seen
        /// </summary>
        public string FirstSeen { get; set; }

        /// <summary>
        /// Timestamp (formatted) when the fault was last seen
        /// </summary>
        public string LastSeen { get; set; }
    }
}
