/*
 * Binds one data channel of a histogram widget to a line series and its own Y axis on a LiveCharts
 * chart, both of which the constructor adds. The channel's configured color, minimum and maximum
 * are applied to the series and axis as soon as they change. A change notifier, keyed by the
 * channel's configuration, supplies the DataLinkModel. Swapping that model, or the model reporting
 * new historical values, queues UI_Refresh through the task dispatcher. UI_Refresh sets axis and
 * series visibility, then rebuilds the plotted points from the samples inside the time frame and
 * recomputes the current, minimum and maximum values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using Axis = LiveCharts.Wpf.Axis;
using Line = LiveCharts.Wpf.LineSeries;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Component.Widgets.ModelChanges;
using FENLAVIK.UI.Dispatcher;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;
using Xml = FENLAVIK.Xml.Model;

namespace FENLAVIK.UI.Component.Widgets.Histograms
{
    public class HistogramData
    {
        //Chart
        public LiveCharts.WinForms.CartesianChart Chart { get; private set; }
        public LiveCharts.Wpf.Series Series { get; private set; }
        public LiveCharts.Wpf.Axis AxisY { get; private set; }
        public System.Drawing.Color Color { get; private set; }

        //UI
        private TimeFrame timeFrame;
        public TimeFrame TimeFrame
        {
            get { return timeFrame; }
            set {
                // TimeFrame defines no equality of its own, so this compares references: a new
                // instance with the same length still triggers a refresh.
                if (timeFrame != value)
                {
                    this.timeFrame = value;
                    this.TaskDispatcher.ScheduleAction(()=> this.UI_Refresh());
                }
            }
        }
        public float CurrentValue { get; private set; }
        public float MaxValue { get; private set; }
        public float MinValue { get; private set; }
        public int DecimalPlaces { get; private set; }
        /// <summary>
        /// Setting this does not refresh anything; it takes effect at the next UI_Refresh.
        /// </summary>
        public bool IsMinized { get; set; }
        public bool IsPaused { get; set; }

        //Model
        private Xml.Layout.V2.Widgets.DataChannel.DataLink DataLink { get; set; }

        public int Index { get; private set; }
        public bool IsOptional { get; private set; }

        private DataLinkModel dataLinkModel;
        /// <summary>
        /// This caches the model's collection; the reference is re-read whenever the model reports
        /// that HistoricalValues changed.
        /// </summary>
        private ICollection<DataLinkModelValue> HistoricalValues { get; set; }
        public DataLinkModel DataLinkModel 
        {
            get { return this.dataLinkModel; }   
            set
            {
                if (this.dataLinkModel != value)
                {
                    // Detaching from the old model stops it from refreshing this series once it
                    // has been replaced.
                    if (this.dataLinkModel != null) this.dataLinkModel.PropertyChanged -= DataLinkModel_PropertyChanged;
                    this.dataLinkModel = value;
                    if (this.dataLinkModel != null) {
                        HistoricalValues = this.DataLinkModel.HistoricalValues;
                        this.dataLinkModel.PropertyChanged += DataLinkModel_PropertyChanged;
                    }
                    // The refresh is queued even when the new value is null, so the axis and
                    // series get hidden.
                    TaskDispatcher.ScheduleAction(()=> this.UI_Refresh());
                }
            }
        }

        private void DataLinkModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Only HistoricalValues changes lead to a refresh; other model properties, including
            // the name used as the series title, wait for the next refresh.
            if (e.PropertyName.Equals(nameof(DataLinkModel.HistoricalValues))) {
                HistoricalValues = this.DataLinkModel.HistoricalValues;
                TaskDispatcher.ScheduleAction(()=>this.UI_Refresh());
            }
        }

        //Model Interaction
        private DataLinkModelChangeNotifier DataModelChangeNotifier { get; set; }

        //Framework
        private IApplicationModel ApplicationModel { get; set; }

        //Framework
        private TaskDispatcher TaskDispatcher { get; set; }

        public HistogramData(IApplicationModel applicationModel, TaskDispatcher taskDispatcher, LiveCharts.WinForms.CartesianChart chart, int index, Xml.Layout.V2.Widgets.HistogramWidget widget)
        {
            this.ApplicationModel = applicationModel;
            this.TaskDispatcher = taskDispatcher;
            this.Index = index;
            // Index 0 is the primary channel, which UI_Refresh keeps visible even while minimized.
            this.IsOptional = (index != 0);
            // The axis label formatter reads this, so 3.14159 is shown as "3.14".
            this.DecimalPlaces = 2;

            this.Chart = chart;

            this.DataLink = widget.DataLinks[index];
            DataLink.PropertyChanged += DataLink_PropertyChanged;
            this.Color = widget.DataLinks[index].Color.ToSystemColor();
            // TaskDispatcher must already be assigned here, because this setter sees a null field
            // and queues a refresh through it.
            this.TimeFrame = new TimeFrame(widget.TimeFrame);

            this.CurrentValue = 0f;
            // Infinite sentinels make the first sample replace both bounds.
            this.MinValue = float.PositiveInfinity;
            this.MaxValue = float.NegativeInfinity;

            // X is the sample's age in seconds as a negative offset from the newest sample; Y is
            // the sample value.
            var mapper = LiveCharts.Configurations.Mappers.Xy<HistogramValue>()
                .X(value => value.Seconds)
                .Y(value => value.Value);

            //Series
            this.Series = new Line(mapper)
            {
                Title = null,
                Stroke = ColorUtils.BrushFromSystemDrawingColor(this.Color),
                Fill = System.Windows.Media.Brushes.Transparent,
                Values = new LiveCharts.ChartValues<HistogramValue> { },
                PointGeometry = LiveCharts.Wpf.DefaultGeometries.None,
                LineSmoothness = 1.0,
                ScalesYAt = this.Chart.Series.Count,
                DataLabels = false,
                ToolTip = null,
                IsEnabled = true,
            };
            // ScalesYAt was taken from the series count before this Add, so it points at the axis
            // added below only while every series on the chart brings exactly one axis, added in
            // the same order.
            this.Chart.Series.Add(this.Series);

            //Y Axes
            this.AxisY = new LiveCharts.Wpf.Axis()
            {
                Title = null,
                ToolTip = null,
                Foreground = ColorUtils.BrushFromSystemDrawingColor(this.Color),
                Position = LiveCharts.AxisPosition.RightTop,
                Separator = new LiveCharts.Wpf.Separator() { IsEnabled = false },
                LabelFormatter = (value) => {
                    return value.ToString("F" + this.DecimalPlaces.ToString());
                },
                ShowLabels = true,
                IsEnabled = true,
            };
            // A null bound becomes NaN, which LiveCharts treats as automatic scaling.
            if (DataLink.Minimum != null) {
                AxisY.MinValue = (double)(DataLink.Minimum);
            } else {
                AxisY.MinValue = Double.NaN;
            }
            if (DataLink.Maximum != null) {
                AxisY.MaxValue = (double)(DataLink.Maximum);
            } else {
                AxisY.MaxValue = Double.NaN;
            }
            this.Chart.AxisY.Add(AxisY);

            //Listeners
            this.Chart.Disposed += Chart_Disposed;

            //DataModelNotifier
            this.DataModelChangeNotifier = new DataLinkModelChangeNotifier(applicationModel);
            // The handler is attached before DataId is set, so any DataModelChanged raised by that
            // assignment reaches this instance.
            this.DataModelChangeNotifier.DataModelChanged += DataModelChangeNotifier_DataModelChanged;
            this.DataModelChangeNotifier.DataId = widget.DataLinks[index];

            // If no model has arrived yet, this refresh hides the axis and the series.
            this.UI_Refresh();
        }

        /// <summary>
        /// Color, minimum and maximum are applied to the chart directly without a refresh; other
        /// property changes are ignored.
        /// </summary>
        private void DataLink_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if(e.PropertyName.Equals(nameof(DataLink.Color)))
            {
                var color = DataLink.Color.ToSystemColor();
                this.Series.Stroke = ColorUtils.BrushFromSystemDrawingColor(color);
                this.Color = color;
                this.AxisY.Foreground = ColorUtils.BrushFromSystemDrawingColor(color);
                return;
            }
            if(e.PropertyName.Equals(nameof(DataLink.Minimum)))
            {
                if (DataLink.Minimum != null) {
                    AxisY.MinValue = (double)(DataLink.Minimum);
                } else {
                    AxisY.MinValue = Double.NaN;
                }
                return;
            }
            if (e.PropertyName.Equals(nameof(DataLink.Maximum)))
            {
                if (DataLink.Maximum != null)
                {
                    AxisY.MaxValue = (double)(DataLink.Maximum);
                }
                else
                {
                    AxisY.MaxValue = Double.NaN;
                }
                return;
            }
        }

        private void Chart_Disposed(object sender, EventArgs e)
        {
            // Clearing DataId before disposing ends the notifier's tracking of this channel.
            this.DataModelChangeNotifier.DataId = null;
            this.DataModelChangeNotifier.Dispose();
        }

        public void ShowSeries()
        {
            this.Series.Visibility = System.Windows.Visibility.Visible;
        }
        public void HideSeries()
        {
            this.Series.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void UI_Refresh()
        {
            this.Series.Title = this.DataLinkModel?.Name;

            // Visibility is written only when it actually changes; ShowLabels is toggled together
            // with it.
            if (this.IsMinized || this.DataLinkModel == null)
            {
                if (this.AxisY.Visibility == System.Windows.Visibility.Visible)
                {
                    this.AxisY.ShowLabels = false;
                    this.AxisY.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {
                if (this.AxisY.Visibility != System.Windows.Visibility.Visible)
                {
                    this.AxisY.ShowLabels = true;
                    this.AxisY.Visibility = System.Windows.Visibility.Visible;
                }
            }

            // A missing model always hides the series; a minimized widget hides only the optional
            // channels, never index 0.
            if (this.DataLinkModel == null)
            {
                this.HideSeries();
            }
            else if (this.Index == 0)
            {
                this.ShowSeries();
            }
            else if (IsMinized)
            {
                this.HideSeries();
            }
            else
            {
                this.ShowSeries();
            }

            // While paused, when there is no model, or when the series is hidden, the previous
            // points and statistics are kept unchanged.
            if (!this.IsPaused && this.DataLinkModel != null && this.Series.Visibility == System.Windows.Visibility.Visible)
            {
                LinkedList<object> views = new LinkedList<object>();
                // The newest sample is the reference time; current time is used only when the
                // collection is empty, and then the loop does not run.
                long current = DateTime.Now.Ticks;
                if (this.HistoricalValues.Count > 0)
                    current = this.HistoricalValues.Last().Ticks;
                // Walking backward assumes samples are stored oldest first, so the first sample
                // that is too old ends the scan.
                for (int i = this.HistoricalValues.Count - 1; i >= 0; i--)
                {
                    DataLinkModelValue value = this.HistoricalValues.ElementAt(i);

                    //Stop if value is too old
                    if (current - TimeFrame.Ticks > value.Ticks)
                        break;

                    // AddFirst restores oldest-first order despite the backward walk.
                    views.AddFirst(new HistogramValue(-TimeSpan.FromTicks(current - value.Ticks).TotalSeconds, value.Value));
                }

                // The points are replaced as a whole rather than appended to.
                this.Series.Values.Clear();

                
                this.Series.Values.AddRange(views);

                // After the loop, CurrentValue holds the newest point; with no points in the
                // window it stays 0 and the bounds stay infinite.
                this.CurrentValue = 0;
                this.MinValue = float.PositiveInfinity;
                this.MaxValue = float.NegativeInfinity;
                foreach (HistogramValue value in this.Series.Values)
                {
                    this.CurrentValue = value.Value;
                    if (this.MaxValue < this.CurrentValue)
                        this.MaxValue = this.CurrentValue;
                    if (this.MinValue > this.CurrentValue)
                        this.MinValue = this.CurrentValue;
                }
            }
        }

        private void DataModelChangeNotifier_DataModelChanged(object sender, DataLinkModel model)
        {
            // The DataLinkModel setter handles moving the subscription to the new model and
            // queuing the refresh.
            this.DataLinkModel = model;
        }
    }
}
