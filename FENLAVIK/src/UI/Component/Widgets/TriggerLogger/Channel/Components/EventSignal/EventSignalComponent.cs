using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.DigitalSignal;
using FENLAVIK.UI.Model.Logging.TriggerLogger.Data;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.EventSignal
{
    /// <summary>
    /// Plot of the synchronisation state of each logged point, one marker per point, coloured by
    /// the value range (<see cref="AddYColorRange"/>) the state falls in.
    /// </summary>
    public class EventSignalComponent : SquareSignalComponent
    {
        // Initialised before the base constructor, which creates the series.
        private readonly RangeColorAxis colorAxis = new RangeColorAxis
        {
            Key = "ColorAxis",
            Position = AxisPosition.None,
            IsAxisVisible = false,
            InvalidNumberColor = OxyColors.Gray,
            LowColor = OxyColors.Gray,
            HighColor = OxyColors.Gray,
        };

        protected override double YMinimum { get { return -0.5; } }
        protected override double YMaximum { get { return 4.5; } }

        public void AddYColorRange(double min, double max, OxyColor color)
        {
            colorAxis.AddRange(min, max, color);
            InvalidateView(false);
        }

        protected override XYAxisSeries CreateSeries()
        {
            PlotModel.Axes.Add(colorAxis);
            return new ScatterSeries
            {
                MarkerType = MarkerType.Circle,
                MarkerSize = 3,
                ColorAxisKey = colorAxis.Key,
                Mapping = item =>
                {
                    TriggerLoggerPoint point = item as TriggerLoggerPoint;
                    if (point == null)
                    {
                        return new ScatterPoint(double.NaN, double.NaN);
                    }
                    double state = GetValue(point, TriggerLoggerChannelId.Events);
                    return new ScatterPoint(point.Timestamp, state, double.NaN, state);
                },
            };
        }

        /// <summary>
        /// Markers take the colour of their state's range, not the channel colour.
        /// </summary>
        protected override void SetSeriesColor(OxyColor color)
        {
        }

        protected override double GetValue(TriggerLoggerPoint point, TriggerLoggerChannelId channelId)
        {
            return (double)point.SyncState;
        }
    }
}
