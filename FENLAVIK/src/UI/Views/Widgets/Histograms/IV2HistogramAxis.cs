/*
 * Histogram axis contract pairing settable Minimum and Maximum with read-only actual bounds,
 * settable absolute limits, a settable Range and a read-only MinimumRange.
 */
namespace FENLAVIK.UI.Views.Widgets.Histograms {
    public interface IV2HistogramAxis {
        bool IsAxisVisible { get; set; }

        double Minimum { get; set; }
        double Maximum { get; set; }
        double ActualMinimum { get; }
        double ActualMaximum { get; }
        double AbsoluteMinimum { get; set; }
        double AbsoluteMaximum { get; set; }
        double Range { get; set; }
        double MinimumRange { get; }
    }
}
