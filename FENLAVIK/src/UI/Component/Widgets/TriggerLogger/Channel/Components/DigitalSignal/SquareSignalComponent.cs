/*
 * Draws one trigger logger channel as a step plot over time and turns left mouse drags into
 * time-span selections. The constructor builds the plot model, a time axis that pans and zooms, a
 * fixed hidden level axis, the series from CreateSeries and the annotations. Subclasses change the
 * series, its colour and the plotted value through the virtual members. The controller supplies
 * the point list through BindPoints and the channel model through the Controller setter, and
 * MapPoint reads both on every data update. Dragging draws the selection band here directly, while
 * releasing the button only raises AreaSelected or AreaDeselected for a listener to act on.
 */
using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel.Components.Plot;
using FENLAVIK.UI.Events;
using FENLAVIK.UI.Model;
using FENLAVIK.UI.Model.Logging.TriggerLogger.Data;
using FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel.Components.Plot;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using HorizontalAlignment = OxyPlot.HorizontalAlignment;
using VerticalAlignment = OxyPlot.VerticalAlignment;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.DigitalSignal
{
    /// <summary>
    /// Plot of one trigger logger channel as a square wave over time in seconds. The channel and
    /// its colour come from the controller's model. Right drag pans and the wheel zooms the time
    /// axis (reported through RangeChanged); a left drag selects a time span (AreaSelected) and a
    /// left click clears it (AreaDeselected).
    /// </summary>
    public class SquareSignalComponent : UserControl, ISignalView
    {
        /// <summary>
        /// Label format of the time axis; for example 1.5 is shown as "1.500000 s".
        /// </summary>
        public static readonly string TIMESTAMP_S_FORMAT = "0.000000 s";
        public static readonly string TIMESTAMP_MS_FORMAT = "0.000 ms";
        /// <summary>
        /// Tracker text of a series: {2} is the time and {4} the value.
        /// </summary>
        public static readonly string TRACKER_FORMAT_STRING = "{2:0.000000} s\n{4:0.##}";

        /// <summary>
        /// A left drag shorter than this, in pixels, is a click.
        /// </summary>
        private const int SelectionThreshold = 3;

        /// <summary>
        /// Read by MapPoint on every data update, so the series maps nothing until a model is set.
        /// </summary>
        private ISignalController controller;
        /// <summary>
        /// The same list as Series.ItemsSource; InvalidateView locks its SyncRoot.
        /// </summary>
        private IList<TriggerLoggerPoint> points;
        /// <summary>
        /// Screen position of a pending left press, or null when there is none; it is cleared on
        /// left release.
        /// </summary>
        private ScreenPoint? selectionStart;
        /// <summary>
        /// Span last given to SetSelectedArea, handed back with AreaDeselected; null after
        /// ClearSelectedArea.
        /// </summary>
        private Tuple<DataPoint<double>, DataPoint<double>> selectedArea;

        protected PlotView PlotView { get; private set; }
        protected PlotModel PlotModel { get; private set; }
        protected SignalAxis XAxis { get; private set; }
        protected SignalAxis YAxis { get; private set; }
        protected XYAxisSeries Series { get; private set; }
        /// <summary>
        /// Created once and only added to the model by SetSelectedArea, then removed again by
        /// ClearSelectedArea.
        /// </summary>
        private RectangleAnnotation SelectedAreaAnnotation { get; set; }
        /// <summary>
        /// Always in the model, but draws nothing while its text is empty.
        /// </summary>
        private InformationAnnotation Information { get; set; }

        /// <summary>
        /// Forwarded from XAxis with this control as the sender.
        /// </summary>
        public event RangeChangedHandler RangeChanged;
        /// <summary>
        /// Raised after a drag, with the left-hand point first.
        /// </summary>
        public event EventHandler<Tuple<DataPoint<double>, DataPoint<double>>> AreaSelected;
        public event EventHandler<Tuple<DataPoint<double>, DataPoint<double>>> AreaDeselected;

        public ISignalController Controller
        {
            get { return controller; }
            set
            {
                controller = value;
                // The channel id and colour are known only once the controller is set.
                if (controller?.Model != null)
                {
                    // The System.Drawing colour is copied channel by channel, alpha included, into
                    // an OxyColor.
                    System.Drawing.Color color = controller.Model.Color;
                    SetSeriesColor(OxyColor.FromArgb(color.A, color.R, color.G, color.B));
                }
                // Updates data as well, so every point is remapped with the new channel id.
                InvalidateView(true);
            }
        }

        public IAxis AxisX { get { return XAxis; } }
        public IAxis AxisY { get { return YAxis; } }

        /// <summary>
        /// Vertical range shown; a digital level is 0 or 1.
        /// </summary>
        protected virtual double YMinimum { get { return -0.1; } }
        /// <summary>
        /// With levels of 0 and 1, this leaves 0.1 below the low level and 0.15 above the high one.
        /// </summary>
        protected virtual double YMaximum { get { return 1.15; } }

        /// <summary>
        /// CreateSeries, YMinimum and YMaximum are virtual and called from here, so overrides run
        /// before a subclass constructor body; PlotModel is created first so that an override can
        /// already add to it.
        /// </summary>
        public SquareSignalComponent()
        {
            OxyColor textColor = OxyColors.White;

            PlotModel = new PlotModel
            {
                IsLegendVisible = false,
                PlotAreaBorderThickness = new OxyThickness(0),
                Padding = new OxyThickness(2),
                TextColor = textColor,
            };

            // AbsoluteMinimum stops panning before time 0, and MinimumRange keeps zooming in from
            // going below a one-microsecond span.
            XAxis = new SignalAxis
            {
                Key = "AxisX",
                Position = AxisPosition.Bottom,
                AbsoluteMinimum = 0,
                MinimumRange = 0.000001,
                IsPanEnabled = true,
                IsZoomEnabled = true,
                LabelFormatter = value => value.ToString(TIMESTAMP_S_FORMAT),
                TextColor = textColor,
                AxislineColor = textColor,
                TicklineColor = textColor,
                MajorGridlineStyle = LineStyle.Dot,
                MajorGridlineColor = OxyColor.FromAColor(60, textColor),
            };
            // Minimum and maximum equal their absolute limits and pan and zoom are off, so the
            // vertical view never moves.
            YAxis = new SignalAxis
            {
                Key = "AxisY",
                Position = AxisPosition.Left,
                IsAxisVisible = false,
                IsPanEnabled = false,
                IsZoomEnabled = false,
                Minimum = YMinimum,
                Maximum = YMaximum,
                AbsoluteMinimum = YMinimum,
                AbsoluteMaximum = YMaximum,
            };
            PlotModel.Axes.Add(XAxis);
            PlotModel.Axes.Add(YAxis);

            // The axis keys tie the series, like the selection annotation, to these two axes
            // rather than to any other axis in the model.
            Series = CreateSeries();
            Series.XAxisKey = XAxis.Key;
            Series.YAxisKey = YAxis.Key;
            Series.TrackerFormatString = TRACKER_FORMAT_STRING;
            PlotModel.Series.Add(Series);

            // Built here but not added; SetSelectedArea adds it when a selection first appears.
            SelectedAreaAnnotation = new RectangleAnnotation
            {
                XAxisKey = XAxis.Key,
                YAxisKey = YAxis.Key,
                Fill = OxyColor.FromAColor(50, OxyColors.LightSkyBlue),
                Stroke = OxyColors.LightSkyBlue,
                StrokeThickness = 1,
                Layer = AnnotationLayer.BelowSeries,
                Selectable = false,
            };
            Information = new InformationAnnotation { TextColor = textColor, Layer = AnnotationLayer.AboveSeries };
            PlotModel.Annotations.Add(Information);

            // Each view gets its own PlotController, so the rebinding below changes only this
            // plot.
            PlotView = new PlotView
            {
                Dock = DockStyle.Fill,
                Margin = new Padding(0),
                Model = PlotModel,
                Controller = new PlotController(),
            };
            // Left button is the area selection; the tracker follows the mouse instead. Plus and
            // minus zoom through the synchronization controller, which keeps all channels together.
            PlotView.Controller.UnbindMouseDown(OxyMouseButton.Left);
            PlotView.Controller.BindMouseEnter(PlotCommands.HoverPointsOnlyTrack);
            PlotView.Controller.UnbindKeyDown(OxyKey.Add);
            PlotView.Controller.UnbindKeyDown(OxyKey.Subtract);

            // The view's key and click events are passed on to this control's handlers, so code
            // listening on the UserControl receives input given to the plot.
            PlotView.MouseDown += PlotView_MouseDown;
            PlotView.MouseMove += PlotView_MouseMove;
            PlotView.MouseUp += PlotView_MouseUp;
            PlotView.MouseClick += (sender, e) => OnMouseClick(e);
            PlotView.KeyDown += (sender, e) => OnKeyDown(e);
            PlotView.KeyUp += (sender, e) => OnKeyUp(e);
            PlotView.KeyPress += (sender, e) => OnKeyPress(e);
            // Every pan or zoom of the time axis that is not silenced reaches listeners of this
            // control.
            XAxis.RangeChanged += (sender, e) => RangeChanged?.Invoke(this, e);

            Controls.Add(PlotView);
        }

        /// <summary>
        /// The series that draws the points; mapped through <see cref="GetValue"/>.
        /// </summary>
        protected virtual XYAxisSeries CreateSeries()
        {
            // A stair step holds each level until the next timestamp; without interpolation the
            // tracker snaps to logged points only.
            return new StairStepSeries
            {
                Color = OxyColors.White,
                StrokeThickness = 1.5,
                CanTrackerInterpolatePoints = false,
                Mapping = MapPoint,
            };
        }

        /// <summary>
        /// The cast expects the series from the base CreateSeries; a subclass that creates another
        /// series type overrides this as well.
        /// </summary>
        protected virtual void SetSeriesColor(OxyColor color)
        {
            (Series as StairStepSeries).Color = color;
        }

        /// <summary>
        /// Level of this channel in a point.
        /// </summary>
        protected virtual double GetValue(TriggerLoggerPoint point, TriggerLoggerChannelId channelId)
        {
            return point[channelId];
        }

        /// <summary>
        /// Maps an item to (timestamp, level); an item that is not a point, or a missing channel
        /// model, gives DataPoint.Undefined.
        /// </summary>
        private OxyPlot.DataPoint MapPoint(object item)
        {
            TriggerLoggerPoint point = item as TriggerLoggerPoint;
            if (point == null || controller?.Model == null)
            {
                return OxyPlot.DataPoint.Undefined;
            }
            return new OxyPlot.DataPoint(point.Timestamp, GetValue(point, controller.Model.Id));
        }

        /// <summary>
        /// The list stays the controller's: it refills it under its SyncRoot and then calls
        /// InvalidateView.
        /// </summary>
        public void BindPoints(IList<TriggerLoggerPoint> points)
        {
            // Only the reference is kept; the series reads the list on the next data update.
            this.points = points;
            Series.ItemsSource = points;
        }

        public void SetInformation(string text)
        {
            Information.Text = text;
        }

        public void SetSelectedArea(DataPoint<double> p1, DataPoint<double> p2)
        {
            // Stored as given, while the rectangle is normalised: for p1 (2.0, 1.15) and p2 (1.5,
            // -0.1) it spans x 1.5 to 2.0 and y -0.1 to 1.15.
            selectedArea = new Tuple<DataPoint<double>, DataPoint<double>>(p1, p2);
            SelectedAreaAnnotation.MinimumX = Math.Min(p1.X, p2.X);
            SelectedAreaAnnotation.MaximumX = Math.Max(p1.X, p2.X);
            SelectedAreaAnnotation.MinimumY = Math.Min(p1.Y, p2.Y);
            SelectedAreaAnnotation.MaximumY = Math.Max(p1.Y, p2.Y);
            // Repeated calls during a drag reuse the annotation without adding it twice; the
            // caller still has to redraw.
            if (!PlotModel.Annotations.Contains(SelectedAreaAnnotation))
            {
                PlotModel.Annotations.Add(SelectedAreaAnnotation);
            }
        }

        public void ClearSelectedArea()
        {
            selectedArea = null;
            // Does not redraw; a caller follows with InvalidateView(false).
            PlotModel.Annotations.Remove(SelectedAreaAnnotation);
        }

        public void InvalidateView(bool updateData = true)
        {
            // The lock keeps the controller from refilling the list while the plot reads it.
            if (updateData && points != null)
            {
                // The controller swaps the points under this lock.
                lock (((ICollection)points).SyncRoot)
                {
                    PlotView.InvalidatePlot(true);
                }
            }
            else
            {
                // Only re-renders, unless updateData is true with no points bound.
                PlotView.InvalidatePlot(updateData);
            }
        }

        public DataPoint<double> InverseTransform(double x, double y)
        {
            // Converts a pixel position into time and level through both axes.
            OxyPlot.DataPoint point = Axis.InverseTransform(new ScreenPoint(x, y), XAxis, YAxis);
            return new DataPoint<double>(point.X, point.Y);
        }

        public DataPoint<double> Transform(double x, double y)
        {
            // Unlike InverseTransform, x and y here are data values and the result is in pixels.
            ScreenPoint point = XAxis.Transform(x, y, YAxis);
            return new DataPoint<double>(point.X, point.Y);
        }

        private void PlotView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                selectionStart = new ScreenPoint(e.X, e.Y);
            }
        }

        /// <summary>
        /// Shows the span being dragged over the full height.
        /// </summary>
        private void PlotView_MouseMove(object sender, MouseEventArgs e)
        {
            // Needs the left button still held and more than three pixels of horizontal travel;
            // vertical movement alone never starts a selection.
            if (selectionStart.HasValue && (e.Button & MouseButtons.Left) == MouseButtons.Left
                && Math.Abs(e.X - selectionStart.Value.X) > SelectionThreshold)
            {
                DataPoint<double> start = InverseTransform(selectionStart.Value.X, selectionStart.Value.Y);
                DataPoint<double> end = InverseTransform(e.X, e.Y);
                // The band covers the full height whatever the mouse height, so only time is
                // selected.
                SetSelectedArea(new DataPoint<double>(start.X, YMinimum), new DataPoint<double>(end.X, YMaximum));
                // Only the annotation changed, so no remapping of points is needed.
                InvalidateView(false);
            }
        }

        private void PlotView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || !selectionStart.HasValue)
            {
                return;
            }
            ScreenPoint start = selectionStart.Value;
            // Cleared before any event is raised, so handlers see no pending press.
            selectionStart = null;

            // Press at x 100 and release at 102 travels 2 px and counts as a click; release at 110
            // counts as a drag.
            if (Math.Abs(e.X - start.X) > SelectionThreshold)
            {
                // The left-hand x comes first, while each y keeps the height of its own end of the
                // drag.
                DataPoint<double> p1 = InverseTransform(Math.Min(start.X, e.X), start.Y);
                DataPoint<double> p2 = InverseTransform(Math.Max(start.X, e.X), e.Y);
                AreaSelected?.Invoke(this, new Tuple<DataPoint<double>, DataPoint<double>>(p1, p2));
            }
            else if (selectedArea != null)
            {
                // The span stays drawn; whoever handles the event calls ClearSelectedArea.
                AreaDeselected?.Invoke(this, selectedArea);
            }
        }

        /// <summary>
        /// Axis of a signal plot. SetZoom moves it without raising RangeChanged; Zoom, and the
        /// user's pan and zoom, raise it.
        /// </summary>
        public class SignalAxis : LinearAxis, IAxis
        {
            /// <summary>
            /// True only while SetZoom runs, during which RangeChanged is suppressed.
            /// </summary>
            private bool silent;

            public event RangeChangedHandler RangeChanged;

            /// <summary>
            /// Width of the window the controller keeps when it follows new data.
            /// </summary>
            public double Range { get; set; }

            public void SetZoom(double min, double max)
            {
                silent = true;
                try
                {
                    Zoom(min, max);
                }
                finally
                {
                    // Reset in finally, so a throwing Zoom does not leave the axis muted.
                    silent = false;
                }
            }

            public void SetZoomStartAt(double min)
            {
                // With Range 2.0, a start of 5 shows 5 to 7.
                SetZoom(min, min + Range);
            }

            protected override void OnAxisChanged(AxisChangedEventArgs args)
            {
                base.OnAxisChanged(args);
                if (!silent)
                {
                    // Reports both edge shifts together with the width now shown.
                    RangeChanged?.Invoke(this, new RangeChangedEventArgs(args.DeltaMinimum, args.DeltaMaximum, ActualMaximum - ActualMinimum, this));
                }
            }
        }

        /// <summary>
        /// Text in the top left corner of the plot area.
        /// </summary>
        private class InformationAnnotation : Annotation
        {
            public string Text { get; set; }

            public override void Render(IRenderContext rc)
            {
                base.Render(rc);
                if (string.IsNullOrEmpty(Text))
                {
                    return;
                }
                OxyRect area = PlotModel.PlotArea;
                // The text is anchored by its top left corner, 4 px right of and 2 px below the
                // top left corner of the plot area.
                rc.DrawText(new ScreenPoint(area.Left + 4, area.Top + 2), Text, ActualTextColor, ActualFont, ActualFontSize, ActualFontWeight, 0, HorizontalAlignment.Left, VerticalAlignment.Top, null);
            }
        }
    }
}
