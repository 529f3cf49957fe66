/*
 * Keeps several digital signal views in step: one zoom range, one selection and one shared scroll
 * bar. Views join through AddView and leave through RemoveView, and the same five subscriptions
 * are added and removed. The scroll bar value is read as a sample index. Scrolling moves every
 * view's window to start at that sample. A range change in one view is applied to all views, and
 * the scroll bar is moved back to the sample at the window start. Plus and minus keys zoom the
 * focused view around its centre.
 */
using FENLAVIK.UI.Component.ScrollBar;
using FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel.Components.Plot;
using FENLAVIK.UI.Events;
using FENLAVIK.UI.Model;
using FENLAVIK.UI.Model.Logging.TriggerLogger;
using FENLAVIK.UI.Model.Logging.TriggerLogger.Data;
using FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel.Components.Plot;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel.Components.DigitalSignal
{
    public class SquareSignalSynchronizationController : ISignalSynchronizationController
    {
        #region Fields

        private List<ISignalView> Views { get; set; }

        private ITriggerLoggerModel Model { get; set; }

        private IScrollBar ScrollBar { get; set; }

        #endregion

        #region Constructors

        public SquareSignalSynchronizationController(IScrollBar scrollBar, ITriggerLoggerModel model)
        {
            Views = new List<ISignalView>();
            Model = model;

            ScrollBar = scrollBar;
            // The scroll subscription lives as long as this controller. Only view subscriptions
            // are removed, in RemoveView.
            ScrollBar.Scroll += ScrollBar_Scroll;
        }

        #endregion

        #region Event Methods

        /// <summary>
        /// The index is checked against each view's own sample count. Near the end of the data, the
        /// window is pinned to the axis maximum so it never runs past the last sample. Example:
        /// with Range 0.01 and Maximum 0.5, a sample at 0.495 gives 0.49..0.5 instead of
        /// 0.495..0.505.
        /// </summary>
        private void ScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            foreach (ISignalView view in Views)
            {
                if (e.NewValue >= 0 && e.NewValue < view.Controller.Model.DataModel.Count())
                {
                    TriggerLoggerPoint eventPoint = view.Controller.Model.DataModel.ElementAt(e.NewValue);

                    if (eventPoint.Timestamp < view.AxisX.Maximum - view.AxisX.Range)
                    {
                        view.Controller.SetZoom(eventPoint.Timestamp, eventPoint.Timestamp + view.AxisX.Range);
                    }
                    else
                    {
                        view.Controller.SetZoom(view.AxisX.Maximum - view.AxisX.Range, view.AxisX.Maximum);
                    }
                }
            }
        }

        public void RemoveView(ISignalView view)
        {
            view.Controller.Model.DataModel.CollectionChanged -= Model_CollectionChanged;
            view.RangeChanged -= View_RangeChanged;
            view.AreaSelected -= View_AreaSelected;
            view.AreaDeselected -= View_AreaDeselected;
            view.KeyDown -= View_KeyDown;

            Views.Remove(view);
        }

        /// <summary>
        /// The scroll bar maximum takes the sample count of the view added most recently.
        /// </summary>
        public void AddView(ISignalView view)
        {
            Views.Add(view);

            view.RangeChanged += View_RangeChanged;
            view.AreaSelected += View_AreaSelected;
            view.AreaDeselected += View_AreaDeselected;
            view.Controller.Model.DataModel.CollectionChanged += Model_CollectionChanged;
            view.KeyDown += View_KeyDown;

            ScrollBar.Maximum = view.Controller.Model.DataModel.Count();
        }

        /// <summary>
        /// Minus widens the visible span by a quarter of its width on each side, so the width grows
        /// by 1.5 times. Plus trims a quarter from each side, so the width halves. Example:
        /// 0..0.008 becomes -0.002..0.010 with minus, or 0.002..0.006 with plus.
        /// </summary>
        private void View_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is ISignalView view)
            {
                if (e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Subtract)
                {
                    double incValue = (view.AxisX.ActualMaximum - view.AxisX.ActualMinimum) / 4.0;
                    view.Controller.Zoom(view.AxisX.ActualMinimum - incValue, view.AxisX.ActualMaximum + incValue);
                }
                else if (e.KeyCode == Keys.Oemplus || e.KeyCode == Keys.Add)
                {
                    double incValue = (view.AxisX.ActualMaximum - view.AxisX.ActualMinimum) / 4.0;
                    view.Controller.Zoom(view.AxisX.ActualMinimum + incValue, view.AxisX.ActualMaximum - incValue);
                }
            }
        }

        /// <summary>
        /// The deselection is sent to every view, the originating view included.
        /// </summary>
        private void View_AreaDeselected(object sender, Tuple<DataPoint<double>, DataPoint<double>> e)
        {
            if (sender is ISignalView origin)
            {
                foreach (ISignalView view in Views)
                {
                    view.Controller.AreaDeselected(e.Item1, e.Item2);
                }
            }
        }

        /// <summary>
        /// Every view, the sender included, recounts edges on its own channel for the same selected
        /// span.
        /// </summary>
        private void View_AreaSelected(object sender, Tuple<DataPoint<double>, DataPoint<double>> e)
        {
            if (sender is ISignalView origin)
            {
                foreach (ISignalView view in Views)
                {
                    view.Controller.AreaSelected(e.Item1, e.Item2);
                }
            }
        }

        /// <summary>
        /// The count is raised to at least 1, so an empty data model still leaves a maximum of 1.
        /// When the count changes, the thumb moves to the new end.
        /// </summary>
        private void Model_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int count = (sender as DataModel<TriggerLoggerPoint>).Count();

            if (count == 0)
            {
                count = 1;
            }

            if (count != ScrollBar.Maximum)
            {
                ScrollBar.Maximum = count;
                ScrollBar.Value = count;
            }
        }

        /// <summary>
        /// The source view's actual range is applied to every view, itself included, through
        /// SetZoom, which also reloads their points. The scroll value then becomes the index of the
        /// last sample at or before the window minimum. Example: timestamps 0.1, 0.2 and 0.3 with a
        /// minimum of 0.25 give count 2 and value 1. A minimum below the first sample gives value
        /// 0.
        /// </summary>
        private void View_RangeChanged(object sender, RangeChangedEventArgs eventArgs)
        {
            if (sender is ISignalView view)
            {
                foreach (ISignalView v in Views)
                {
                    v.Controller.SetZoom(view.AxisX.ActualMinimum, view.AxisX.ActualMaximum);
                }

                ScrollBar.Maximum = view.Controller.Model.DataModel.Count();

                int count = 0;

                lock(view.Controller.Model.DataModel.SyncRoot)
                {
                    foreach (TriggerLoggerPoint point in view.Controller.Model.DataModel.Items)
                    {
                        if (point.Timestamp > view.AxisX.ActualMinimum)
                            break;

                        count++;
                    }
                }

                ScrollBar.Value = count - 1 < 0 ? 0 : count - 1;
            }
        }

        #endregion
    }
}
