using System;

namespace FENLAVIK.UI.Views.Faults
{
    /// <summary>
    /// Text shown in the faults view header; fields read "-" until a value is known, while Source
    /// and the hint start empty.
    /// </summary>
    public class FaultsHeaderInfo
    {
        /// <summary>
        /// Device information
        /// </summary>
        public string Source { get; set; } = String.Empty;

        /// <summary>
        /// Engine hours
        /// </summary>
        public string EngineHours { get; set; } = "-";

        /// <summary>
        /// Log usage
        /// </summary>
        public string LogUsage { get; set; } = "-";

        /// <summary>
        /// Mode: Last latched / Snapshot / Active summary
        /// </summary>
        public string Mode { get; set; } = "-";
    
        /// <summary>
        /// Log status
        /// </summary>
        public string LogStatus { get; set; } = "-";

        /// <summary>
        /// If true, log status is displayed with a warning color
        /// </summary>
        public bool LogStatusWarning { get; set; } = false;

        /// <summary>
        /// Status hint message
        /// </summary>
        public string LogStatusHint { get; set; } = String.Empty;

        /// <summary>
        /// Dropped (seen)
        /// </summary>
        public string Dropped { get; set; } = "-";
    }
}
