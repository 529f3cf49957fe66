/*
 * Draws live channel values as line plots over a sliding time window inside an OxyPlot view. The
 * control owns the shared plot model, the shared X axis, the current timeframe and a pause flag.
 * Each channel from CreateChannel adds its own hidden Y axis, line series and hover annotations to
 * that model, and sends its redraws back through the parent's InvalidateView so pausing covers
 * every channel. Channels need PlotModel and AxisX to exist, so they can only be created after the
 * constructor has run InitializePlot. The timeframe can be set from the context menu, from a
 * global event or through the property, and any change redraws the plot.
 */
using OxyPlot;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.UI.Model;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Views.Widgets;
using FENLAVIK.UI.Views.Widgets.Histograms;
using FENLAVIK.Util;
using FENLAVIK.Util.Events;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using DataPoint = OxyPlot.DataPoint;
using LineSeries = OxyPlot.Series.LineSeries;
using Orientation = OxyPlot.LegendOrientation;
using DateTimeAxis = OxyPlot.Axes.DateTimeAxis;
using HorizontalAlignment = OxyPlot.HorizontalAlignment;
using Color = System.Drawing.Color;
using System.ComponentModel;

namespace FENLAVIK.UI.Component.Widgets.Histograms
{
    public partial class V2Histogram : BasicControl, IV2HistogramView
    {
        /// <summary>
        /// Custom numeric format with a literal "- " prefix, at most one decimal and an " s"
        /// suffix: 4.5 becomes "- 4.5 s" and 3 becomes "- 3 s".
        /// </summary>
        public static readonly string TIMESTAMP_S_FORMAT = "- 0.# s";
        public static readonly double PADDING = 0.02;

        protected TimeFrame timeFrame;
        public TimeFrame TimeFrame
        {
            get { return timeFrame; }
            // Assigning the timeframe that is already set does nothing. A new value is stored
            // first, then the plot is redrawn with a data update so the mapping in BindPoints uses
            // the new window, then TimeFrameChanged is raised.
            set
            {
                if (timeFrame != value)
                {
                    timeFrame = value;
                    this.InvalidateView();
                    this.InvokeSafe(TimeFrameChanged, this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler TimeFrameChanged;
        public event EventHandler AddChannelClick;

        /// <summary>
        /// Shared by every channel: each one adds its axis and series here, and all redraws go
        /// through it.
        /// </summary>
        protected PlotModel PlotModel { get; set; }
        /// <summary>
        /// Set once in InitializeAxes. Each channel constructor and the X label formatter read it,
        /// so it must be set before either runs.
        /// </summary>
        protected DateTimeAxis AxisX { get; private set; }

        /// <summary>
        /// The list's Count at creation time becomes each channel's index, so indexes run 0, 1, 2
        /// in creation order.
        /// </summary>
        protected List<V2HistogramChannelView> channels = new List<V2HistogramChannelView>();

        /// <summary>
        /// InitializeComponent must come first because it creates plotView and the menu items that
        /// the later steps configure.
        /// </summary>
        public V2Histogram(IApplicationModel applicationModel, HistogramWidget widget)
        {
            InitializeComponent();
            PixelLayoutScaling.Apply(this, "V2Histogram", true);
            InitializeWidget();
            InitializePlot();
            this.ShouldGrabFocus = true;
            this.KeyDown += V2Histogram_KeyDown;
        }

        /// <summary>
        /// While true, redraws still happen but data is not reloaded from the bound sources, so the
        /// plot stays frozen.
        /// </summary>
        private bool paused;
        private void V2Histogram_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing P toggles pause. Resuming forces a redraw with a data update at once, so
            // the plot catches up without waiting for the next invalidation.
            if (e.KeyCode == Keys.P)
            {
                if (paused)
                {
                    paused = false;
                    InvalidateView(true);
                }
                else
                {
                    paused = true;
                }
            }
        }

        protected virtual void InitializeWidget()
        {
            // Replaces the designer's fixed menu texts with resource strings.
            chartMenuItemAddChannel.Text = FENLAVIK.Resources.DigitalReadoutHistogramResources.MenuItemChannels;
            chartMenuItemTimeFrame.Text = FENLAVIK.Resources.DigitalReadoutHistogramResources.MenuItemTimeFrame;

            // Builds one submenu entry per default timeframe, storing the TimeFrame object in the
            // item's Tag.
            foreach (TimeFrame timeFrame in TimeFrame.DefaultTimeFrames())
            {
                ToolStripMenuItem item = new ToolStripMenuItem();
                item.Name = timeFrame.Name;
                item.Size = new System.Drawing.Size(152, 22);
                item.Text = timeFrame.Name;
                item.Tag = timeFrame;
                // The handler reads the timeframe back from the clicked item's Tag, so one lambda
                // body serves every item.
                item.Click += (sender, e) => {
                    ToolStripMenuItem senderItem = (ToolStripMenuItem)sender;
                    this.TimeFrame = (TimeFrame)senderItem.Tag;
                };
                this.chartMenuItemTimeFrame.DropDownItems.Add(item);
            }

            widgetMenu.HideMenuButton();
            widgetMenu.HideSaveButton();

            // Payloads that are not a TimeFrame are ignored, so only a real timeframe changes this
            // control.
            Action<object, object> OnGlobalTimeFrameChanged = (sender, timeFrame) =>
            {
                var globalTimeFrame = timeFrame as TimeFrame;
                if (globalTimeFrame != null)
                {
                    this.TimeFrame = globalTimeFrame;
                }
            };

            EventEmitter.Global.On(FENLAVIK.Events.Histogram.TimeFrameChanged, OnGlobalTimeFrameChanged);
            // Removing the listener on dispose stops the global emitter from holding on to this
            // control and calling it after it is gone.
            this.Disposed += (sender, e) =>
            {
                EventEmitter.Global.Remove(FENLAVIK.Events.Histogram.TimeFrameChanged, OnGlobalTimeFrameChanged);
            };
        }

        protected virtual void InitializePlot()
        {
            // The model must exist before the view is given it and before axes are added to it.
            InitializePlotModel();
            InitializePlotView();
            InitializePlotModelKeyBindings();
            InitializeAxes();
            InitializeMouseEvents();
            InitializeKeyEvents();
        }

        protected virtual void InitializePlotModel()
        {
            // Model
            this.PlotModel = new PlotModel
            {
                IsLegendVisible = true,
                LegendTextColor = OxyColors.White,
                LegendPlacement = LegendPlacement.Outside,
                LegendPosition = LegendPosition.BottomCenter,
                LegendOrientation = OxyPlot.LegendOrientation.Horizontal,
                PlotAreaBorderThickness = new OxyThickness(0, 0, 0, 0),
            };
        }

        protected virtual void InitializePlotView()
        {
            // View
            plotView.Model = PlotModel;
            // Marks each wheel event over the plot as handled, so it isn't passed on for default
            // wheel processing.
            plotView.MouseWheel += (sender, e) => ((HandledMouseEventArgs)e).Handled = true;
        }

        protected virtual void InitializePlotModelKeyBindings()
        {
            // Controller
            plotView.Controller = new PlotController();

            // Removes the controller's default left and right mouse-down gestures.
            plotView.Controller.UnbindMouseDown(OxyMouseButton.Right);
            plotView.Controller.UnbindMouseDown(OxyMouseButton.Left);
            plotView.Controller.UnbindKeyDown(OxyKey.Add);
            plotView.Controller.UnbindKeyDown(OxyKey.Left);

            plotView.Controller.UnbindKeyDown(OxyKey.Left);
            // The arrow keys are bound to the opposite-named pan commands: Left runs PanRight and
            // Right runs PanLeft.
            plotView.Controller.BindKeyDown(OxyKey.Left, PlotCommands.PanRight);

            plotView.Controller.UnbindKeyDown(OxyKey.Right);
            plotView.Controller.BindKeyDown(OxyKey.Right, PlotCommands.PanLeft);
        }

        protected virtual void InitializeAxes()
        {
            // Sets up one white-styled bottom axis shared by all channels, with panning and
            // zooming off and zero padding so data reaches both edges. X values are seconds, and
            // labels show how far each tick lies before the right edge.
            OxyColor majorColor = OxyColors.White;

            // X-Axis
            var axisX = new DateTimeAxis()
            {
                Key = "AxisX",
                Position = AxisPosition.Bottom,
                IsAxisVisible = true,
                IsPanEnabled = false,
                IsZoomEnabled = false,
                MinimumRange = double.NegativeInfinity,
                MaximumRange = double.PositiveInfinity,
                LabelFormatter = (d) => { return ((this.AxisX.ActualMaximum - d).ToString(TIMESTAMP_S_FORMAT)); },
                TextColor = majorColor,
                MajorGridlineColor = majorColor,
                MinorGridlineColor = majorColor,
                ExtraGridlineColor = majorColor,
                MinorTicklineColor = majorColor,
                AxislineColor = majorColor,
                TicklineColor = majorColor,
                MinimumPadding = 0,
                MaximumPadding = 0,
            };

            // Major and minor ticks are both placed in whole-second steps.
            axisX.MinorIntervalType = DateTimeIntervalType.Seconds;
            axisX.IntervalType = DateTimeIntervalType.Seconds;

            // The label formatter reads this property when the plot renders, not when it is
            // created, so it sees the axis assigned here. For example, with ActualMaximum 120 a
            // tick at 115.5 is labelled "- 4.5 s".
            AxisX = axisX;
            this.PlotModel.Axes.Add(AxisX);
        }

        protected virtual void InitializeMouseEvents()
        {
            // The plot view covers the whole control, so its mouse events are raised again as this
            // control's own events.
            this.plotView.MouseClick += PlotView1_MouseClick;
            this.plotView.MouseLeave += PlotView1_MouseLeave;
            this.plotView.MouseEnter += PlotView1_MouseEnter;
            this.plotView.MouseMove += PlotView1_MouseMove;
        }

        protected virtual void InitializeKeyEvents()
        {
            // Key events are forwarded as well; this is how V2Histogram_KeyDown receives P while
            // the plot has focus.
            this.plotView.KeyPress += PlotView1_KeyPress;
            this.plotView.KeyUp += PlotView1_KeyUp;
            this.plotView.KeyDown += PlotView1_KeyDown;
        }

        private void PlotView1_KeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        private void PlotView1_KeyUp(object sender, KeyEventArgs e)
        {
            OnKeyUp(e);
        }

        private void PlotView1_KeyPress(object sender, KeyPressEventArgs e)
        {
            OnKeyPress(e);
        }

        protected virtual void PlotView1_MouseClick(object sender, MouseEventArgs e)
        {
            OnMouseClick(e);
        }


        protected virtual void PlotView1_MouseLeave(object sender, EventArgs e)
        {
            OnMouseLeave(e);
        }

        protected virtual void PlotView1_MouseEnter(object sender, EventArgs e)
        {
            OnMouseEnter(e);
        }

        protected virtual void PlotView1_MouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        private void chartMenuItemAddChannel_Click(object sender, EventArgs e)
        {
            // Only raises AddChannelClick; the subscriber decides what adding a channel means.
            this.InvokeSafe(AddChannelClick, this, e);
        }

        public void InvalidateView(bool updateData = true)
        {
            // Every redraw from this control and from its channels passes through here, so while
            // paused updateData becomes false and only the existing points are repainted.
            this.PlotModel.InvalidatePlot(updateData && !paused);
        }

        private void InvalidatePlot(bool updateData)
        {
            // Unlike InvalidateView, this passes updateData through unchanged and does not check
            // the pause flag.
            this.PlotModel.InvalidatePlot(updateData);
        } 

        public IV2HistogramChannelView CreateChannel(Color color)
        {
            // The new channel's index is the current count, which decides its axis key, axis tier
            // and label offset.
            V2HistogramChannelView channel = new V2HistogramChannelView(this, color, channels.Count);
            channels.Add(channel);
            return channel;
        }

        /// <summary>
        /// Plots one data source on the parent's plot. It owns its series, its own Y axis and a
        /// value label that follows the mouse. Only the channel with index 0 shows the vertical
        /// mouse line.
        /// </summary>
        protected class V2HistogramChannelView : IV2HistogramChannelView
        {
            protected V2Histogram Parent { get; set; }
            protected LineSeriesBugfix PointSeries { get; set; }
            protected LinearAxis AxisY { get; set; }
            protected LinearAxis AxisX { get; set; }
            private int Index { get; set; }
            protected LineAnnotation MouseLine { get; set; }
            protected TextAnnotation MouseText { get; set; }
            protected ScreenPoint? LatestMousePoint { get; set; }

            /// <summary>
            /// Optional fixed Y range. It takes effect only when both limits are set and minimum is
            /// less than maximum.
            /// </summary>
            private float? maximum;
            private float? minimum;

            /// <summary>
            /// Raised when the parent control is disposed.
            /// </summary>
            public event EventHandler Disposed; 

            public V2HistogramChannelView(V2Histogram histogram, Color color, int index)
            {
                this.Parent = histogram;
                this.Index = index;
                // Reuses the parent's X axis, so all channels share one time scale.
                this.AxisX = Parent.AxisX;

                OxyColor oxyColor = OxyColor.FromRgb(color.R, color.G, color.B);

                // The key "AxisY" plus the index is unique per channel and links the series and
                // annotations to this axis. PositionTier keeps the hidden axes from stacking on
                // one tier.
                this.AxisY = new LinearAxis
                {
                    Key = "AxisY" + index.ToString(),
                    Position = AxisPosition.Left,
                    IsAxisVisible = false,
                    IsPanEnabled = false,
                    IsZoomEnabled = false,
                    MinimumRange = double.NegativeInfinity,
                    MaximumRange = double.PositiveInfinity,
                    TextColor = oxyColor,
                    MajorGridlineColor = oxyColor,
                    MinorGridlineColor = oxyColor,
                    ExtraGridlineColor = oxyColor,
                    MinorTicklineColor = oxyColor,
                    AxislineColor = oxyColor,
                    TicklineColor = oxyColor,
                    MinimumPadding = 0,
                    MaximumPadding = 0,
                    PositionTier = index,
                };
                // The axis is added before the series that refers to it by key.
                this.Parent.PlotModel.Axes.Add(AxisY);

                // Both axis keys are set so the series scales against the shared X axis and this
                // channel's Y axis.
                this.PointSeries = new LineSeriesBugfix
                {
                    Color = oxyColor,
                    MarkerFill = oxyColor,
                    YAxisKey = AxisY.Key,
                    XAxisKey = AxisX.Key,
                };
                // Every channel subscribes to the model's mouse events, so each one updates its
                // own label on the same movement.
                Parent.PlotModel.MouseEnter += PlotModel_MouseEnter;
                Parent.PlotModel.MouseLeave += PlotModel_MouseLeave;
                Parent.PlotModel.MouseMove += PlotModel_MouseMove;

                this.Parent.PlotModel.Series.Add(PointSeries);


                // A single vertical line marks the mouse's X position. Only index 0 adds it to the
                // model, so several channels still show one line.
                this.MouseLine = new LineAnnotation
                {
                    Color = OxyColors.White,
                    Type = LineAnnotationType.Vertical,
                    StrokeThickness = 1,
                    Selectable = false,
                    XAxisKey = AxisX.Key,
                    YAxisKey = AxisY.Key,
                    LineStyle = LineStyle.Solid,
                };
                // The text starts empty and is filled in by UpdateAnnotations with the nearest
                // value.
                this.MouseText = new TextAnnotation
                {
                    TextColor = oxyColor,
                    Text = "",
                    TextHorizontalAlignment = (HorizontalAlignment.Right),
                    FontSize = 14,
                    StrokeThickness = 0,
                    Selectable = false,
                    XAxisKey = AxisX.Key,
                    YAxisKey = AxisY.Key,
                };

                // Raises Disposed when the parent is disposed, so holders of the channel interface
                // learn the plot is gone.
                this.Parent.Disposed += (sender, e) =>
                {
                    this.InvokeSafe(Disposed, this, e);
                };
            }

            private void PlotModel_MouseMove(object sender, OxyMouseEventArgs e)
            {
                // Only the position is stored here. The label is positioned inside InvalidateView,
                // and updateData is false because the data has not changed.
                this.LatestMousePoint = e.Position;
                InvalidateView(false);
            }

            private void PlotModel_MouseLeave(object sender, OxyMouseEventArgs e)
            {
                // Annotations are shown only while the mouse is over the plot. Index 0 also owns
                // the shared line.
                if (this.Index == 0)
                {
                    Parent.PlotModel.Annotations.Remove(this.MouseLine);
                }
                Parent.PlotModel.Annotations.Remove(this.MouseText);
            }

            private void PlotModel_MouseEnter(object sender, OxyMouseEventArgs e)
            {
                if (this.Index == 0)
                {
                    Parent.PlotModel.Annotations.Add(this.MouseLine);
                }
                Parent.PlotModel.Annotations.Add(this.MouseText);

            }

            private void ReloadMinimumAndMaximum()
            {
                // Example: min 0 and max 100 fix the axis to 0..100, absolute limits included. Min
                // 5 with max 5, or only one limit set, resets all four values to NaN, which
                // returns the axis to automatic scaling.
                if (minimum.HasValue && maximum.HasValue && minimum.Value < maximum.Value)
                {
                    AxisY.AbsoluteMinimum = minimum.Value;
                    AxisY.Minimum = minimum.Value;

                    AxisY.AbsoluteMaximum = maximum.Value;
                    AxisY.Maximum = maximum.Value;
                }
                else
                {
                    AxisY.AbsoluteMinimum = Double.NaN;
                    AxisY.Minimum = Double.NaN;

                    AxisY.AbsoluteMaximum = Double.NaN;
                    AxisY.Maximum = Double.NaN;
                }
            }

            // MARK: - BINDING
            protected void UpdateAnnotations()
            {
                if (this.LatestMousePoint != null)
                {
                    ScreenPoint point = LatestMousePoint.Value;

                    // Converts the cursor's screen position into data coordinates on the shared X
                    // axis and this channel's Y axis.
                    DataPoint completePoint = Axis.InverseTransform(point, this.AxisX, this.AxisY);

                    // Screen Y grows downward, so each channel's label sits 15 pixels below the
                    // previous one. Index 2 is drawn 30 pixels below the cursor, which stops
                    // labels from overlapping.
                    ScreenPoint locationInSeries = new ScreenPoint(point.X, point.Y + this.Index * 15);
                    DataPoint textPoint = Axis.InverseTransform(locationInSeries, this.AxisX, this.AxisY);

                    MouseLine.X = completePoint.X;
                    MouseText.TextPosition = textPoint;
                    // On the right half the label is right-aligned, so it extends toward the
                    // centre and stays inside the control.
                    if (LatestMousePoint.Value.X > Parent.Size.Width / 2)
                    {
                        MouseText.TextHorizontalAlignment = (HorizontalAlignment.Right);
                    }
                    else
                    {
                        MouseText.TextHorizontalAlignment = (HorizontalAlignment.Left);
                    }

                    // The value shown is the point nearest in X to the cursor, whatever its Y. For
                    // example, Y 3.14159 is shown as "3.14", and no point gives an empty label.
                    var pointHit = PointSeries.NearestX(completePoint);

                    MouseText.Text = pointHit == null ? "" : $"{((pointHit == null) ? null : (double?)pointHit.Value.Y):0.00}";
                }
            }

            public void BindPoints(IEnumerable<DataLinkModelValue> points)
            {
                // The sequence is kept rather than copied. The series enumerates it again on each
                // data update, so new values show up on the next redraw that reloads data.
                var BoundedPoints = points;
                this.PointSeries.ItemsSource = points;
                this.PointSeries.Mapping = (item) =>
                {
                    DataLinkModelValue LastBindedPoint = BoundedPoints.LastOrDefault();

                    // Each mapped item is compared with the sequence's last item. Points more than
                    // TimeFrame seconds older are returned as Undefined and not drawn. With the
                    // last point at 100 s and a 10 s timeframe, a point at 89 s is dropped and one
                    // at 90 s is kept. X is the absolute tick time in seconds.
                    if (item != null && TimeSpan.FromTicks(((DataLinkModelValue)LastBindedPoint).Ticks - ((DataLinkModelValue)item).Ticks).TotalSeconds <= Parent.TimeFrame.ValueInSeconds)
                    {
                        return new DataPoint(TimeSpan.FromTicks(((DataLinkModelValue)item).Ticks).TotalSeconds, (double)((DataLinkModelValue)item).Value);
                    }
                    else
                    {
                        return DataPoint.Undefined;
                    }
                };
            }

            public void InvalidateView(bool updateData = true)
            {
                // The label is positioned before the redraw so the frame that is drawn shows it at
                // the current cursor.
                UpdateAnnotations();
                this.Parent.InvalidateView(updateData);
            }

            public void SetVisible(bool visible = true)
            {
                // Hides or shows the series and its Y axis together.
                this.AxisY.IsAxisVisible = visible;
                this.PointSeries.IsVisible = visible;
            }

            public void SetColor(Color color)
            {
                // Recolours the axis text, the line, its markers and the value label. Other axis
                // colours keep the value set in the constructor.
                OxyColor oxyColor = OxyColor.FromRgb(color.R, color.G, color.B);
                this.AxisY.TextColor = oxyColor;
                this.PointSeries.Color = oxyColor;
                this.PointSeries.MarkerFill = oxyColor;
                this.MouseText.TextColor = oxyColor;
            }

            public void SetMinimum(float? min)
            {
                // Each limit is stored on its own and the axis range is rebuilt from both, so
                // setting one limit to null brings back automatic scaling.
                this.minimum = min;
                ReloadMinimumAndMaximum();
                InvalidateView(false);
            }

            public void SetMaximum(float? max)
            {
                this.maximum = max;
                ReloadMinimumAndMaximum();
                InvalidateView(false);
            }

            public void SetTitle(string title)
            {
                this.PointSeries.Title = title;
            }

            /// <summary>
            /// Screen-to-data conversion using this series' axes, returned as a
            /// DataPoint&lt;double&gt;.
            /// </summary>
            public DataPoint<double> InverseTransform(double x, double y)
            {
                DataPoint point = this.PointSeries.InverseTransform(new ScreenPoint(x, y));
                return new DataPoint<double>(point.X, point.Y);
            }

            public DataPoint<double> Transform(double x, double y)
            {
                // Data-to-screen conversion on this series' axes, so the pixel result depends on
                // this channel's Y range.
                ScreenPoint point = this.PointSeries.Transform(x, y);
                return new DataPoint<double>(point.X, point.Y);
            }

            protected class LineSeriesBugfix : LineSeries
            {
                public override TrackerHitResult GetNearestPoint(ScreenPoint point, bool interpolate)
                {
                    // When points have not been computed yet, UpdateData fills them first so the
                    // base search has points to work on.
                    if (this.ActualPoints == null)
                    {
                        this.UpdateData();
                    }
                    return base.GetNearestPoint(point, interpolate);
                }

                /// <summary>
                /// Linear scan for the point whose X is closest to dp.X. It returns null when there
                /// are no points or when every X is NaN. Points X 1, 2 and 4 with dp.X 2.9 give
                /// distances 1.9, 0.9 and 1.1, so X 2 is returned.
                /// </summary>
                public DataPoint? NearestX(DataPoint dp)
                {
                    if (this.ActualPoints == null || this.ActualPoints.Count == 0)
                    {
                        return null;
                    }
                    DataPoint? dataPoint = null;
                    int i = 0;
                    try
                    {
                        while (i < this.ActualPoints.Count)
                        {
                            DataPoint value = this.ActualPoints[i];
                            if (!double.IsNaN(value.X))
                            {
                                dataPoint = new DataPoint?(value);
                                break;
                            }
                            i++;
                        }
                        // The strict greater-than test keeps the earlier point on ties. A NaN X
                        // makes the comparison false, so such points are never picked.
                        while (i < this.ActualPoints.Count)
                        {
                            DataPoint dataPoint2 = this.ActualPoints[i];
                            bool flag = Math.Abs(dataPoint.Value.X - dp.X) > Math.Abs(dataPoint2.X - dp.X);
                            if (flag)
                            {
                                dataPoint = new DataPoint?(dataPoint2);
                            }
                            i++;
                        }
                        return dataPoint;
                    }
                    catch (Exception)
                    {
                        // Any exception during the scan is logged, and the best point found so far
                        // is returned, which may be null.
                        BasicControl.Logger.LogError("Histogram NearestX error");
                        return dataPoint;
                    }
                }

                /// <summary>
                /// Same scan as NearestX, but it compares Y values and skips points whose Y is NaN.
                /// </summary>
                public DataPoint? NearestY(DataPoint dp)
                {
                    if (this.ActualPoints == null || this.ActualPoints.Count == 0)
                    {
                        return null;
                    }
                    DataPoint? dataPoint = null;
                    int i = 0;
                    try
                    {
                        while (i < this.ActualPoints.Count)
                        {
                            DataPoint value = this.ActualPoints[i];
                            if (!double.IsNaN(value.Y))
                            {
                                dataPoint = new DataPoint?(value);
                                break;
                            }
                            i++;
                        }
                        while (i < this.ActualPoints.Count)
                        {
                            DataPoint dataPoint2 = this.ActualPoints[i];
                            bool flag2 = Math.Abs(dataPoint.Value.Y - dp.Y) > Math.Abs(dataPoint2.Y - dp.Y);
                            if (flag2)
                            {
                                dataPoint = new DataPoint?(dataPoint2);
                            }
                            i++;
                        }
                    }
                    catch (Exception)
                    {
                        BasicControl.Logger.LogError("Histogram NearestY error");
                    }
                    // Reached after a normal scan or after a logged exception, and returns the
                    // best point found so far.
                    return dataPoint;
                }
            }
        }
    }
}
