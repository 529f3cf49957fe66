using FENLAVIK.Models.Data.Faults;

namespace FENLAVIK.UI.Views.Faults
{
    /// <summary>
    /// One row of the fault history table; text fields are preformatted for display, while Type and
    /// Severity keep the enum values.
    /// </summary>
    public class FaultHistoryRow
    {
        /// <summary>
        /// Index in the log bundle.
        /// </summary>
        public int Ordinal { get; set; }

        /// <summary>
        /// Event type enum value for callers that need it.
        /// </summary>
        public FaultRecordType Type { get; set; }

        /// <summary>
        /// Event type text
        /// </summary>
        public string TypeText { get; set; }

        /// <summary>
        /// Fault code (hex string for fault events).
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Fault description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Engine hours when fault occurred.
        /// </summary>
        public string Hours { get; set; }

        /// <summary>
        /// Timestamp comprised of fault date and time.
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// Fault count
        /// </summary>
        public string Count { get; set; }

        /// <summary>
        /// Severity level enum. Null for non-fault events.
        /// </summary>
        public FaultSeverity? Severity { get; set; }
    }
}
