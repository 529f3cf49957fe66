using FENLAVIK.UI.Component.ScrollBar;
using FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.Plot;
using FENLAVIK.UI.Events;
using FENLAVIK.UI.Model;
using FENLAVIK.UI.Model.TriggerLogger;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.DigitalSignal
{
    /// <summary>
    /// <see cref="ISignalSynchronizationPresenter"/> implementation that synchronizes
    /// views of all type (<see cref="SquareSignalPresenter"/>, <see cref="SquareSignalPresenter"/> and <see cref="TriggerLoggerChartPresenter"/>)
    /// </summary>
    public class SquareSignalSynchronizationPresenter : ISignalSynchronizationPresenter
    {
        /// <summary>
        /// List of views that are subscribed for synchronization
        /// </summary>
        List<ISignalView> Views { get; set; }

        /// <summary>
        /// <see cref="TriggerLoggerModel"/> where views retrieve data points
        /// </summary>
        TriggerLoggerModel Model { get; set; }

        /// <summary>
        /// <see cref="IScrollBar"/> where you can scroll across timestamps of collected points
        /// </summary>
        IScrollBar ScrollBar { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SquareSignalSynchronizationPresenter"/> class
        /// </summary>
        /// <param name="scrollBar"> The scroll bar that is used to control the maximum viewed view </param>
        /// <param name="model"> The <see cref="TriggerLoggerModel"/> where views retrieve data points </param>
        public SquareSignalSynchronizationPresenter(IScrollBar scrollBar, TriggerLoggerModel model)
        {
            Views = new List<ISignalView>();
            this.Model = model;
            this.ScrollBar = scrollBar;
            this.ScrollBar.Scroll += ScrollBar_Scroll;
        }

        /// <summary>
        /// Handle <see cref="ScrollBar.Scroll"/> event by redirecting to all
        /// viewes the new zoom range
        /// </summary>
        /// <param name="sender"> The <see cref="ScrollBar"/> control instance that is sender of the event </param>
        /// <param name="e"> This instance contains the event data </param>
        void ScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            foreach (var view in Views)
            {
                // Only scroll positions that index an existing point are applied; a stale value
                // past the end of a view's data is ignored for that view.
                if (e.NewValue >= 0 && e.NewValue < view.Presenter.Model.DataModel.Count())
                {
                    var tempPoint = view.Presenter.Model.DataModel.ElementAt(e.NewValue);
                
                    // The window keeps its current width. If starting at the scrolled point would
                    // run past the axis maximum, the window is pinned to end at the maximum. For
                    // example, with maximum 100 and range 20, a point at 90 gives 80..100.
                    if (tempPoint.Timestamp < view.AxisX.Maximum - view.AxisX.Range)
                    {
                        view.Presenter.SetZoom(tempPoint.Timestamp, tempPoint.Timestamp + view.AxisX.Range);
                    }
                    else
                    {
                        view.Presenter.SetZoom(view.AxisX.Maximum - view.AxisX.Range, view.AxisX.Maximum);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the view from views subscribed for synchronization
        /// </summary>
        /// <param name="view"> The <see cref="ISignalView"/> instance that will not be synchronized </param>
        public void RemoveView(ISignalView view)
        {
            // Unsubscribes every handler that AddView attached, so a removed view stops driving or
            // following the others.
            view.Presenter.Model.DataModel.CollectionChanged -= Model_CollectionChanged;
            view.RangeChanged -= View_RangeChanged;
            view.AreaSelected -= View_AreaSelected;
            view.AreaDeselected -= View_AreaDeselected;
            view.KeyDown -= View_KeyDown;
            Views.Remove(view);
        }

        /// <summary>
        /// Adds the view for synchronization
        /// </summary>
        /// <param name="view"> The <see cref="ISignalView"/> instance that will be synchronized </param>
        public void AddView(ISignalView view)
        {
            Views.Add(view);
            view.RangeChanged += View_RangeChanged;
            view.AreaSelected += View_AreaSelected;
            view.AreaDeselected += View_AreaDeselected;
            view.Presenter.Model.DataModel.CollectionChanged += Model_CollectionChanged;
            view.KeyDown += View_KeyDown;
            // The scroll bar maximum follows the point count of the view most recently added, not
            // the largest one.
            ScrollBar.Maximum = view.Presenter.Model.DataModel.Count();
        }

        /// <summary>
        /// Handle <see cref="ISignalView.KeyDown"/> event by applying to the sending view the zoom in / zoom out
        /// actions that correspond to pressing + and - keys
        /// </summary>
        /// <param name="sender"> The <see cref="ISignalView"/> instance that is sender of the event </param>
        /// <param name="e"> This instance contains the event data </param>
        void View_KeyDown(object sender, KeyEventArgs e)
        {
            var senderInstance = sender as ISignalView;
            if (senderInstance != null)
            {
                if (e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Subtract)
                {
                    // Each key press moves both edges by a quarter of the visible span. Zooming
                    // out widens 0..100 to -25..125, and zooming in narrows it to 25..75.
                    var temp = (senderInstance.AxisX.ActualMaximum - senderInstance.AxisX.ActualMinimum) / 4;
                    senderInstance.Presenter.Zoom(
                        senderInstance.AxisX.ActualMinimum - temp,
                        senderInstance.AxisX.ActualMaximum + temp);
                }
                else if (e.KeyCode == Keys.Oemplus || e.KeyCode == Keys.Add)
                {
                    var temp = (senderInstance.AxisX.ActualMaximum - senderInstance.AxisX.ActualMinimum) / 4;
                    senderInstance.Presenter.Zoom(
                        senderInstance.AxisX.ActualMinimum + temp,
                        senderInstance.AxisX.ActualMaximum - temp);
                }
            }
        }

        /// <summary>
        /// Handle <see cref="ISignalView.AreaDeselected"/> event by redirecting to all
        /// views the deselected area
        /// </summary>
        /// <param name="sender"> The <see cref="ISignalView"/> instance that is sender of the event </param>
        /// <param name="e"> This instance contains the event data </param>
        void View_AreaDeselected(object sender, Tuple<DataPoint<double>, DataPoint<double>> e)
        {
            // The selection is mirrored to every view, including the sender itself.
            if (sender is ISignalView)
            {
                foreach (var view in Views)
                {
                    view.Presenter.AreaDeselected(e.Item1, e.Item2);
                }
            }
        }

        /// <summary>
        /// Handle <see cref="ISignalView.AreaSelected"/> event by redirecting to all
        /// view the selected area
        /// </summary>
        /// <param name="sender"> The <see cref="ISignalView"/> instance that is sender of the event </param>
        /// <param name="e"> This instance contains the event data </param>
        void View_AreaSelected(object sender, Tuple<DataPoint<double>, DataPoint<double>> e)
        {
            if (sender is ISignalView)
            {
                foreach (var view in Views)
                {
                    view.Presenter.AreaSelected(e.Item1, e.Item2);
                }
            }
        }

        /// <summary>
        /// Handle <see cref="DataModel{T}.CollectionChanged"/> event of the data model of 
        /// any subscribed view to reset <see cref="ScrollBar.Maximum"/>
        /// </summary>
        /// <param name="sender"> The <see cref="DataModel{T}"/> instance that is sender of the event </param>
        /// <param name="e"> This instance contains the event data </param>
        void Model_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // This assumes the sender is a DataModel of TriggerLoggerPoint; any other sender makes
            // the cast null and throws here.
            var points = (sender as DataModel<TriggerLoggerPoint>).Count();
            // An empty model still gives a maximum of 1, which keeps the scroll bar range
            // non-empty.
            if (points == 0)
            {
                points = 1;
            }
            // The scroll bar is moved to the end only when the count actually changes, so new data
            // keeps it at the latest point without resetting it on every notification.
            if (points != ScrollBar.Maximum)
            {
                ScrollBar.Maximum = points;
                ScrollBar.Value = points;
            }
        }

        /// <summary>
        /// Handle <see cref="ISignalView.RangeChanged"/> event by redirecting to all
        /// view the zoom range changed
        /// </summary>
        /// <param name="sender"> The <see cref="ISignalView"/> instance that is sender of the event </param>
        /// <param name="eventArgs"> This instance contains the event data </param>
        void View_RangeChanged(object sender, RangeChangedEventArgs eventArgs)
        {
            var castedInstance = sender as ISignalView;
            if (castedInstance != null)
            {
                foreach (var view in Views)
                {
                    // Every view, including the sender, is set to the sender's actual visible
                    // range so that all charts stay aligned.
                    view.Presenter.SetZoom(castedInstance.AxisX.ActualMinimum, castedInstance.AxisX.ActualMaximum);
                }

                ScrollBar.Maximum = castedInstance.Presenter.Model.DataModel.Count();

                var i = 0;

                // The items are read under the model's SyncRoot because other code may change the
                // collection while it is being walked.
                lock (castedInstance.Presenter.Model.DataModel.SyncRoot)
                {
                    // This counts the points whose timestamp is at or before the visible minimum;
                    // the last of them becomes the scroll position.
                    foreach (var value in castedInstance.Presenter.Model.DataModel.Items)
                    {
                        if (value.Timestamp > castedInstance.AxisX.ActualMinimum)
                        {
                            break;
                        }
                        i++;
                    }
                }


                // One is subtracted to get the index of the last point not after the minimum. It
                // is clamped at 0 when no such point exists.
                ScrollBar.Value = i - 1 < 0 ? 0 : i - 1;
            }
        }
    }
}
