using System;

namespace FENLAVIK.UI.Views.Widgets.Gauge {
    /// <summary>
    /// Contract for a gauge widget. Each settable property is paired with a changed event, so a
    /// controller can follow the scale, warning limits and divisions without polling the control.
    /// </summary>
    public interface IGaugeControl : IBasicControl {
        /// <summary>
        /// Value that should be shown at the start of the gauge
        /// </summary>
        double MinValue { get; set; }
        event EventHandler MinValueChanged;

        /// <summary>
        /// Value that should be shown at the end of the gauge
        /// </summary>
        double MaxValue { get; set; }
        event EventHandler MaxValueChanged;

        /// <summary>
        /// Minimal value before marking sample being out of boundaries
        /// </summary>
        double MinWarning { get; set; }
        event EventHandler MinWarningChanged;

        /// <summary>
        /// Maximum value before marking sample being out of boundaries
        /// </summary>
        double MaxWarning { get; set; }
        event EventHandler MaxWarningChanged;
        
        /// <summary>
        /// Number of divisions (lines)
        /// </summary>
        int Divisions { get; set; }
        event EventHandler DivisionsChanged;
    }
}
