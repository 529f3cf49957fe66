/*
 * Plot axis contract. It exposes requested, actual and absolute bounds, a range with a minimum
 * range, three zoom calls and a RangeChanged event.
 */
using FENLAVIK.UI.Events;
using System;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.Plot
{
    public interface IAxis
    {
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

        void SetZoom(double min, double max);
        void SetZoomStartAt(double min);
        void Zoom(double min, double max);
    }
}
