/*
 * Draws one channel of the shared trigger-log data as a square wave, keeping a filtered copy of
 * the points that fall in the visible X range. The constructor binds that copy to the view,
 * anchors the axis window to the newest data and subscribes to the data model. Every collection
 * change then re-runs the same ReloadLimits and SetZoom path, which refills the copy. Area
 * selection counts this channel's level changes inside the selected span and shows them as text on
 * the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.Plot;
using System.Collections.Specialized;
using FENLAVIK.UI.Model.TriggerLogger;
using FENLAVIK.Log;
using FENLAVIK.UI.Model;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.DigitalSignal
{
    public class SquareSignalPresenter : ISignalPresenter
    {
        public ISignalView View { get; set; }
        public ITriggerLoggerChannelModel Model { get; set; }

        /// <summary>
        /// List object handed to the view once through BindPoints; it is refilled in place and
        /// never replaced, so the view keeps seeing the current points.
        /// </summary>
        protected List<TriggerLoggerPoint> ViewPoints { get; set; }
        /// <summary>
        /// Window width used before any data arrives and as the initial axis Range.
        /// </summary>
        protected double DefaultRange { get; set; } = 0.01;

        public SquareSignalPresenter(ISignalView view, ITriggerLoggerChannelModel model)
        {
            View = view;
            Model = model;
            ViewPoints = new List<TriggerLoggerPoint>();
            View.BindPoints(ViewPoints);

            View.AxisX.Range = DefaultRange;

            ReloadLimits();

            // SetZoom stores max minus min back into Range and fills ViewPoints, so the bound list
            // is not left empty until the first data change.
            SetZoom(View.AxisX.Minimum, View.AxisX.Maximum);

            Model.DataModel.CollectionChanged += Model_CollectionChanged;

            // Unhooking on view disposal stops the shared data model from holding this presenter
            // and calling into a disposed view.
            view.Disposed += View_Disposed;
        }

        protected virtual void Model_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ReloadLimits();

            SetZoom(View.AxisX.Minimum, View.AxisX.Maximum);
        }

        protected virtual void View_Disposed(object sender, EventArgs e)
        {
            Model.DataModel.CollectionChanged -= Model_CollectionChanged;
        }

        /// <summary>
        /// Pins the right edge of the window to the newest timestamp while keeping the current
        /// Range as the width; with Range 0.01, a last timestamp of 0.004 gives 0 to 0.01, and 0.5
        /// gives 0.49 to 0.5.
        /// </summary>
        protected virtual void ReloadLimits()
        {
            if (Model.DataModel.Count() > 0)
            {
                TriggerLoggerPoint lastPoint = Model.DataModel.Last();

                // Until the data covers one window width, the window starts at 0 so it never shows
                // negative time.
                if (lastPoint.Timestamp - View.AxisX.Range < 0)
                {
                    View.AxisX.Minimum = 0;
                    View.AxisX.Maximum = View.AxisX.Range;
                    View.AxisX.AbsoluteMaximum = View.AxisX.Range;
                }
                else
                {
                    View.AxisX.Minimum = lastPoint.Timestamp - View.AxisX.Range;
                    View.AxisX.Maximum = lastPoint.Timestamp;
                    View.AxisX.AbsoluteMaximum = lastPoint.Timestamp;
                }
            }
            else
            {
                // With no data the window falls back to 0 to DefaultRange.
                View.AxisX.Minimum = 0;
                View.AxisX.Maximum = DefaultRange;
                View.AxisX.AbsoluteMaximum = DefaultRange;
            }
        }

        /// <summary>
        /// Copies the points inside the actual axis range, plus the nearest point on each side, out
        /// of the data model under its lock, then swaps them into ViewPoints under the list's own
        /// lock.
        /// </summary>
        protected virtual void ReloadViewPoints()
        {
            TriggerLoggerPoint tmin = null;
            TriggerLoggerPoint tmax = null;
            List<TriggerLoggerPoint> points = new List<TriggerLoggerPoint>();

            lock (Model.DataModel.SyncRoot)
            {
                foreach (TriggerLoggerPoint point in Model.DataModel.Items)
                {
                    if (View.AxisX.ActualMinimum <= point.Timestamp && View.AxisX.ActualMaximum >= point.Timestamp)
                    {
                        points.Add(point);
                    }

                    // tmin is overwritten by each point before the window, so it ends as the last
                    // such point met; the loop stops at the first point past the window, which
                    // becomes tmax.
                    if (point.Timestamp < View.AxisX.ActualMinimum)
                    {
                        tmin = point;
                    }

                    if (point.Timestamp > View.AxisX.ActualMaximum)
                    {
                        tmax = point;
                        break;
                    }
                }
            }

            // The outside neighbours give the trace a point beyond each window edge instead of
            // starting and ending at the first and last inner point.
            if (tmin != null)
            {
                points.Insert(0, tmin);
            }

            if (tmax != null)
            {
                points.Add(tmax);
            }

            lock (((System.Collections.ICollection)ViewPoints).SyncRoot)
            {
                ViewPoints.Clear();
                ViewPoints.AddRange(points);
            }

            View.InvalidateView(true);
        }

        /// <summary>
        /// Counts this channel's level changes between p1.X and p2.X by comparing each point with
        /// the one before it; the last point before p1.X seeds the comparison, so a change right at
        /// the start is counted. Values 0,1,1,0 give one rising and one falling edge.
        /// </summary>
        public virtual void AreaSelected(DataPoint<double> p1, DataPoint<double> p2)
        {
            // Y is forced so the highlighted area covers the whole 0 to 1 signal height with a
            // small margin.
            p1.Y = 0;
            p2.Y = 1.05;

            int risingEdges = 0;
            int fallingEdges = 0;

            TriggerLoggerPoint lastPoint = null;



            lock (Model.DataModel.SyncRoot)
            {
                foreach (TriggerLoggerPoint point in Model.DataModel.Items)
                {
                    if(point.Timestamp < p1.X)
                    {
                        lastPoint = point;
                        continue;
                    }
                    
                    if(point.Timestamp > p2.X)
                    {
                        break;
                    }


                    // With no point before the selection, the first point inside it only sets the
                    // starting level.
                    if (lastPoint == null)
                    {
                        lastPoint = point;
                    }
                    else
                    {
                        if (lastPoint[Model.Id] < point[Model.Id])
                        {
                            risingEdges++;
                        }
                        else if (lastPoint[Model.Id] > point[Model.Id])
                        {
                            fallingEdges++;
                        }

                        lastPoint = point;
                    }
                }
            }

            String information = "Rising edges : " + risingEdges;
            information += " | Falling edges: " + fallingEdges;
            information += " | Start time: " + p1.X.ToString(SquareSignalComponent.TIMESTAMP_S_FORMAT);
            information += " | End time: " + p2.X.ToString(SquareSignalComponent.TIMESTAMP_S_FORMAT);
            // A p1.X of 0.002 and a p2.X of 0.005 give a difference of 0.003, shown as 3 after the
            // multiplication by 1000.
            information += " | Time Diff: " + (Math.Abs(p2.X - p1.X) * 1000).ToString(SquareSignalComponent.TIMESTAMP_MS_FORMAT);
            View?.SetInformation(information);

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
        /// Records the new width in Range, which ReloadLimits reuses on later data changes, then
        /// refreshes the points for the new window.
        /// </summary>
        public virtual void SetZoom(double min, double max)
        {
            if (View != null)
            {
                View.AxisX.Range = max-min;
                View.AxisX.SetZoom(min, max);
                ReloadViewPoints();
            }
        }

        /// <summary>
        /// Passes the request to the axis only; Range and ViewPoints are left unchanged.
        /// </summary>
        public virtual void Zoom(double min, double max)
        {
            if (View != null)
            {
                View.AxisX.Zoom(min, max);
            }
        }
    }
}
