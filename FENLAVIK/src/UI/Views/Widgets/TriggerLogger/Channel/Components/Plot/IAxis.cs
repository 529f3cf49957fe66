/*
 * Plot axis contract that reports range changes through RangeChanged and exposes settable, actual,
 * absolute and minimum bounds together with three zoom operations.
 */
using FENLAVIK.UI.Events;

namespace FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel.Components.Plot {
    public interface IAxis {
        event RangeChangedHandler RangeChanged;

        bool IsAxisVisible { get; set; }

        double Minimum { get; set; }
        double Maximum { get; set; }
        double ActualMinimum { get; }
        double ActualMaximum { get; }
        double AbsoluteMinimum { get; set; }
        double AbsoluteMaximum { get; set; }
        double Range { get; set; }
        double MinimumRange { get; }

        /// <summary>
        /// SetZoom and Zoom both take a min and max pair, while SetZoomStartAt takes only the
        /// start.
        /// </summary>
        void SetZoom(double min, double max);
        void SetZoomStartAt(double min);
        void Zoom(double min, double max);
    }
}
