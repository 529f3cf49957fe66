/*
 * Draws one trigger logger channel as a digital signal over a time window and reports edge counts
 * for a selected span. The constructor binds a private point list to the view, sets a default
 * window width, and fits the window to the data. When the channel data changes, the window is
 * fitted again. Each zoom refills the bound list with the samples in the visible window plus one
 * sample on each side of it. A synchronization controller can drive SetZoom, Zoom, AreaSelected
 * and AreaDeselected across several channels.
 */
using FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel.Components.Plot;
using FENLAVIK.UI.Model;
using FENLAVIK.UI.Model.Logging.TriggerLogger;
using FENLAVIK.UI.Model.Logging.TriggerLogger.Channel;
using FENLAVIK.UI.Model.Logging.TriggerLogger.Data;
using FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel.Components.Plot;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel.Components.DigitalSignal
{
    public class SquareSignalController : ISignalController
    {
        #region Constants

        public static readonly string TIMESTAMP_S_FORMAT = Component.Widgets.TriggerLogger.Channel.Components.DigitalSignal.SquareSignalComponent.TIMESTAMP_S_FORMAT;

        public static readonly string TIMESTAMP_MS_FORMAT = Component.Widgets.TriggerLogger.Channel.Components.DigitalSignal.SquareSignalComponent.TIMESTAMP_MS_FORMAT;

        public static readonly string TRACKER_FORMAT_STRING = Component.Widgets.TriggerLogger.Channel.Components.DigitalSignal.SquareSignalComponent.TRACKER_FORMAT_STRING;

        #endregion

        #region Fields

        /// <summary>
        /// These members are settable, but every method reads them fresh, so reassigning them
        /// affects later calls only.
        /// </summary>
        public ISignalView View { get; set; }

        public ITriggerLoggerChannelModel Model { get; set; }

        /// <summary>
        /// This is the list the view draws. It is refilled in place under its SyncRoot and never
        /// replaced, so the binding made in the constructor stays valid.
        /// </summary>
        protected List<TriggerLoggerPoint> ViewPoints { get; set; }

        /// <summary>
        /// The default window width is in the same units as point timestamps. The "* 1000" to
        /// milliseconds in AreaSelected suggests these are seconds, so 0.010 is a 10 ms window.
        /// </summary>
        protected double DefaultRange { get; set; } = 0.010;

        #endregion

        #region Constructors

        /// <summary>
        /// The order matters. Range is set before ReloadLimits because ReloadLimits reads it, and
        /// SetZoom then fills the already bound ViewPoints for the new limits.
        /// </summary>
        public SquareSignalController(ISignalView view, ITriggerLoggerChannelModel model)
        {
            View = view;
            Model = model;

            ViewPoints = new List<TriggerLoggerPoint>();

            View.BindPoints(ViewPoints);

            View.AxisX.Range = DefaultRange;

            ReloadLimits();

            SetZoom(View.AxisX.Minimum, View.AxisX.Maximum);

            Model.DataModel.CollectionChanged += Model_CollectionChanged;
            view.Disposed += View_Disposed;
        }

        #endregion

        #region Event Methods

        /// <summary>
        /// Any change to the channel data, including a clear, fits the window again and reloads the
        /// visible points.
        /// </summary>
        protected virtual void Model_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ReloadLimits();
            SetZoom(View.AxisX.Minimum, View.AxisX.Maximum);
        }

        /// <summary>
        /// Only the data subscription made in the constructor is removed here.
        /// </summary>
        protected virtual void View_Disposed(object sender, EventArgs e)
        {
            Model.DataModel.CollectionChanged -= Model_CollectionChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// This keeps the window width and places the window so that it ends at the last sample, or
        /// starts at zero when there is less data than one window. Example with Range 0.010: a last
        /// timestamp of 0.004 gives 0..0.010, and a last timestamp of 0.5 gives 0.49..0.5. With no
        /// data the window resets to 0..DefaultRange.
        /// </summary>
        protected virtual void ReloadLimits()
        {
            if (Model.DataModel.Count() > 0)
            {
                TriggerLoggerPoint last = Model.DataModel.Last();

                if (last.Timestamp - View.AxisX.Range < 0)
                {
                    View.AxisX.Minimum = 0;
                    View.AxisX.Maximum = View.AxisX.Range;
                    View.AxisX.AbsoluteMaximum = View.AxisX.Range;
                }
                else
                {
                    View.AxisX.Minimum = last.Timestamp - View.AxisX.Range;
                    View.AxisX.Maximum = last.Timestamp;
                    View.AxisX.AbsoluteMaximum = last.Timestamp;
                }
            }
            else
            {
                View.AxisX.Minimum = 0;
                View.AxisX.Maximum = DefaultRange;
                View.AxisX.AbsoluteMaximum = DefaultRange;
            }
        }

        /// <summary>
        /// The points kept are those inside the visible window, plus the last point before it and
        /// the first point after it, so the trace still draws to both edges. The loop stops at the
        /// first point past the window, which assumes Items are in ascending timestamp order.
        /// </summary>
        protected virtual void ReloadViewPoints()
        {
            TriggerLoggerPoint aux_point_min = null;
            TriggerLoggerPoint aux_point_max = null;
            List<TriggerLoggerPoint> pointsToView = new List<TriggerLoggerPoint>();

            lock (Model.DataModel.SyncRoot)
            {
                foreach (TriggerLoggerPoint point in Model.DataModel.Items)
                {
                    if (View.AxisX.ActualMinimum <= point.Timestamp && View.AxisX.ActualMaximum >= point.Timestamp)
                    {
                        pointsToView.Add(point);
                    }

                    if (point.Timestamp < View.AxisX.ActualMinimum)
                    {
                        aux_point_min = point;
                    }

                    if (point.Timestamp > View.AxisX.ActualMaximum)
                    {
                        aux_point_max = point;
                        break;
                    }
                }
            }

            if (aux_point_min != null)
            {
                pointsToView.Insert(0, aux_point_min);
            }

            if (aux_point_max != null)
            {
                pointsToView.Add(aux_point_max);
            }

            // The new list is built first so the ViewPoints lock is held only for the clear and
            // refill.
            lock (((ICollection)ViewPoints).SyncRoot)
            {
                ViewPoints.Clear();
                ViewPoints.AddRange(pointsToView);
            }

            View.InvalidateView(true);
        }

        /// <summary>
        /// Counts level changes between p1.X and p2.X for this channel. The point just before p1.X
        /// serves as the starting level, so an edge right at the start of the selection is still
        /// counted, whichever way the selection was dragged. A span with a single point and no
        /// earlier point gives zero edges.
        /// </summary>
        public virtual void AreaSelected(DataPoint<double> p1, DataPoint<double> p2)
        {
            // Fixing the Y values makes the selection rectangle passed to SetSelectedArea cover 0
            // to 1.05 in height, whatever the drag height was.
            p1.Y = 0;
            p2.Y = 1.05;

            int rising = 0;
            int falling = 0;

            TriggerLoggerPoint aux_point = null;

            double startX = Math.Min(p1.X, p2.X);
            double endX = Math.Max(p1.X, p2.X);

            lock (Model.DataModel.SyncRoot)
            {
                // Example: samples at 0.001 (level 0), 0.003 (1) and 0.006 (0), selected from
                // 0.002 to 0.007. The 0.001 sample becomes the starting level, 0.003 counts as
                // rising and 0.006 counts as falling, giving 1 and 1.
                foreach (TriggerLoggerPoint point in Model.DataModel.Items)
                {
                    if (point.Timestamp < startX)
                    {
                        aux_point = point;
                    }
                    else
                    {
                        if (point.Timestamp > endX)
                        {
                            break;
                        }

                        if (aux_point == null)
                        {
                            aux_point = point;
                            continue;
                        }

                        if (aux_point[Model.Id] < point[Model.Id])
                        {
                            rising++;
                        }
                        else if (aux_point[Model.Id] > point[Model.Id])
                        {
                            falling++;
                        }

                        aux_point = point;
                    }
                }
            }

            string info = "Rising edges : " + rising.ToString();
            info += " | Falling edges: " + falling.ToString();
            // The start and end times are printed in drag order, not sorted. The difference is the
            // absolute span in milliseconds, so 0.002 to 0.0055 shows 3.5.
            info += " | Start time: " + p1.X.ToString(TIMESTAMP_S_FORMAT);
            info += " | End time: " + p2.X.ToString(TIMESTAMP_S_FORMAT);
            info += " | Time Diff: " + (Math.Abs(p2.X - p1.X) * 1000).ToString(TIMESTAMP_MS_FORMAT);

            View?.SetInformation(info);
            View?.SetSelectedArea(p1, p2);
            View?.InvalidateView(false);
        }

        public virtual void AreaDeselected(DataPoint<double> p1, DataPoint<double> p2)
        {
            View?.SetInformation("");
            View?.ClearSelectedArea();
            View?.InvalidateView(false);
        }

        /// <summary>
        /// Range is updated before the axis zoom, so a later ReloadLimits keeps this width. Points
        /// are reloaded at once for the new limits.
        /// </summary>
        public virtual void SetZoom(double min, double max)
        {
            if (View != null)
            {
                View.AxisX.Range = max - min;
                View.AxisX.SetZoom(min, max);
                ReloadViewPoints();
            }
        }

        /// <summary>
        /// Unlike SetZoom, this neither updates Range nor reloads ViewPoints. It only asks the axis
        /// to zoom.
        /// </summary>
        public virtual void Zoom(double min, double max)
        {
            if (View != null)
            {
                View.AxisX.Zoom(min, max);
            }
        }

        #endregion
    }
}
