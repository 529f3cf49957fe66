/*
 * Forwards an autotune model's feedback and cell-value events to a table view, but only while the
 * shown table is one the model targets. The constructor always listens to the view's table swaps
 * and to model property changes, and adds the feedback and value handlers only when the current
 * table qualifies. On a table swap, the changing handler drops those two handlers and the changed
 * handler adds them back if the new table qualifies. When the view is disposed, the controller
 * detaches its table-swap and model handlers.
 */
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Model.Autotune;
using FENLAVIK.UI.Views.Autotune;
using System;

namespace FENLAVIK.UI.Controllers.Autotune
{
    public class AutotuneController : IDisposable
    {
        private bool disposedValue;

        public IAutotuneView View { get; set; }
        public IAutotuneModel Model { get; set; }
        private TableModel TableModel { get; set; }
        public AutotuneController(IAutotuneView view, IAutotuneModel model, TableModel tableModel)
        {
            this.View = view;
            this.Model = model;
            this.TableModel = tableModel;
            View.DataModelChanging += View_DataModelChanging;
            View.DataModelChanged += View_DataModelChanged;
            View.Disposed += View_Disposed;

            Model.PropertyChanged += Model_PropertyChanged;
            // Tables the model does not target never get these two handlers, so they receive no
            // crosshair or cell updates.
            if (Model.IsAutotuneTarget(tableModel.Id))
            {
                Model.FeedbackChanged += Model_FeedbackChanged;
                Model.ValueChanged += Model_ValueChanged;
            }
        }
        private void View_Disposed(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Runs before the view swaps tables, so the handlers are removed before
        /// View_DataModelChanged may add them again. Without this, each swap to a target table
        /// would stack another subscription.
        /// </summary>
        private void View_DataModelChanging(object sender, TableModel e)
        {
            Model.FeedbackChanged -= Model_FeedbackChanged;
            Model.ValueChanged -= Model_ValueChanged;
        }

        /// <summary>
        /// A null table is still stored, so a later restart check works on null and leaves both
        /// handlers off.
        /// </summary>
        private void View_DataModelChanged(object sender, TableModel e)
        {
            this.TableModel = e;
            if (e != null)
            {
                if (Model.IsAutotuneTarget(e.Id))
                {
                    Model.FeedbackChanged += Model_FeedbackChanged;
                    Model.ValueChanged += Model_ValueChanged;
                }
            }
        }

        private void Model_PropertyChanged(object sender, Util.ComponentModel.PropertyValueChangedEventArgs e)
        {
            // When Started turns false, the crosshair goes back to normal feedback. Value updates
            // may stay subscribed, but they only arrive when the model raises them.
            if(e.PropertyName.Equals("Started") && !Model.Started)
            {
                View.AutotuneFeedbackUpdate(CrosshairFeedback.Normal);
            }
            // Start reads the saved settings again, so the shown table is checked again as a target.
            else if (e.PropertyName.Equals("Started"))
            {
                // Removing before re-adding keeps a repeated start from subscribing the same
                // handler twice.
                View_DataModelChanging(this, TableModel);
                View_DataModelChanged(this, TableModel);
            }
        }

        private void Model_ValueChanged(object sender, Tuple<int, int, float> e)
        {
            View.AutotuneValueUpdate(e.Item1, e.Item2, e.Item3);
        }

        private void Model_FeedbackChanged(object sender, AutotuneFeedbackEventArgs e)
        {
            // Each of the four model states maps to its crosshair state one for one. Any other
            // value hits no case and leaves the view as it was.
            switch (e.AutotuneFeedback)
            {
                case AutotuneFeedback.Correct:
                    View.AutotuneFeedbackUpdate(CrosshairFeedback.Correct);
                    break;
                case AutotuneFeedback.ToLean:
                    View.AutotuneFeedbackUpdate(CrosshairFeedback.TooLean);
                    break;
                case AutotuneFeedback.ToRich:
                    View.AutotuneFeedbackUpdate(CrosshairFeedback.TooRich);
                    break;
                case AutotuneFeedback.OffCeter:
                    View.AutotuneFeedbackUpdate(CrosshairFeedback.OffCenter);
                    break;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes second and later calls do nothing. This matters because both
            // View_Disposed and outside callers can reach Dispose.
            if (!disposedValue)
            {
                if (disposing)
                {
                    View.DataModelChanging -= View_DataModelChanging;
                    View.DataModelChanged -= View_DataModelChanged;

                    Model.FeedbackChanged -= Model_FeedbackChanged;
                    Model.ValueChanged -= Model_ValueChanged;
                    Model.PropertyChanged -= Model_PropertyChanged;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
