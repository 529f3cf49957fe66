/*
 * Binds a widget to a data model and shows that model's save state on the view. When the widget
 * model's DataModel property is about to change, the old data model is unsubscribed and cleared
 * through OnDataModelClear. After it changes, the new one is shown through OnDataModelDisplay and
 * subscribed, or the view is hidden when it is null. The border colour tracks focus and the Dirty
 * flag: a success colour flashes for three seconds, while a fail colour stays as long as the data
 * model is dirty. Leaving the view stores pending non-volatile changes.
 */
using FENLAVIK.Models.Data;
using FENLAVIK.UI.Model.Widgets;
using FENLAVIK.UI.Views.Widgets;
using FENLAVIK.Util.ComponentModel;
using System;
using System.Timers;

namespace FENLAVIK.UI.Controllers.Widgets
{
    abstract public class DataModelWidgetController<V, M, DM, W> : WidgetController<V, M, W>
        where V : IBasicControl
        where M : IDataModelWidgetModel<DM, W>
        where DM : DataModel
        where W : Xml.Model.Layout.V2.Widgets.Widget
    {
        /// <summary>
        /// Puts the border back to the default colour after a success flash; it runs only after
        /// being started in OnDataModelPropertyChanged.
        /// </summary>
        private Timer edgeColorTimer;

        public DataModelWidgetController(V view, M model) : base(view, model)
        {
            edgeColorTimer = new Timer();
            edgeColorTimer.Elapsed += EdgeColorTimer_Elapsed;
            // Interval is 3000 ms, so the success colour lasts three seconds; the timer is not
            // started here.
            edgeColorTimer.Interval = 3000;
        }

        private void EdgeColorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            View.SetBorderColor(BorderColorDefault);
            // Stopping inside the handler makes the timer fire once per Start, even though it
            // would otherwise repeat.
            edgeColorTimer.Stop();
        }
        protected abstract void OnDataModelDisplay(DM dataModel);
        protected abstract void OnDataModelClear(DM dataModel);


        protected override void OnViewEnter(object sender, EventArgs e)
        {
            // A dirty data model keeps its fail colour, so focus only changes the border while the
            // data is clean.
            if (Model.DataModel == null || !Model.DataModel.Dirty)
                View.SetBorderColor(BorderColorFocused);
        }
        protected override void OnViewLeave(object sender, EventArgs e)
        {
            // A null DataModel counts as not dirty.
            if (Model.DataModel == null || !Model.DataModel.Dirty)
            {
                // Stopping first keeps a pending success revert from firing later on an already
                // reset border.
                edgeColorTimer.Stop();
                View.SetBorderColor(BorderColorDefault);
            }
            if (Model.DataModel != null)
            {
                // Leaving the widget is where pending non-volatile changes get written.
                if (Model.DataModel.NonVolatileMemoryDirty)
                    Model.DataModel.Store();
            }
        }

        protected override void OnViewDisposed(object sender, EventArgs e)
        {
            base.OnViewDisposed(sender, e);

            DM dataModel = Model.DataModel;
            if (dataModel != null)
            {
                // Detaching means the data model no longer calls into this controller once its
                // view is gone.
                dataModel.PropertyChanged -= OnDataModelPropertyChanged;
                dataModel.PropertyChanging -= OnDataModelPropertyChanging;
            }
        }

        protected override void OnHelpClick(object sender, EventArgs ev)
        {
            base.OnHelpClick(sender, ev);
            // Uses the data model Id as the help key; the null-conditional chain passes null when
            // either Model or DataModel is null.
            View.WidgetMenu.ShowHelp(Model?.DataModel?.Id.ToString());
        }


        protected override void OnModelPropertyChanging(object sender, PropertyValueChangingEventArgs e)
        {
            base.OnModelPropertyChanging(sender, e);

            if (e.PropertyName.Equals("DataModel"))
            {
                // The casts rely on OldValue and NewValue being DM or null for this property.
                OnModelDataModelChanging((DM)e.OldValue, (DM)e.NewValue);
            }
        }

        protected override void OnModelPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);

            if (e.PropertyName.Equals("DataModel"))
            {
                OnModelDataModelChanged((DM)e.OldValue, (DM)e.NewValue);
            }
        }

        /// <summary>
        /// Runs before the new value is assigned, so the old data model stops updating this view
        /// before it is cleared.
        /// </summary>
        protected virtual void OnModelDataModelChanging(DM oldValue, DM newValue)
        {
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= OnDataModelPropertyChanged;
                oldValue.PropertyChanging -= OnDataModelPropertyChanging;
                OnDataModelClear(oldValue);
            }
        }

        protected virtual void OnModelDataModelChanged(DM oldValue, DM newValue)
        {
            if (newValue != null)
            {
                View.SetVisible(true);
                View.WidgetMenu.ShowHelpIcon();
                // Handlers are attached only after OnDataModelDisplay has filled the view.
                OnDataModelDisplay(newValue);
                newValue.PropertyChanged += OnDataModelPropertyChanged;
                newValue.PropertyChanging += OnDataModelPropertyChanging;
            }
            else
            {
                View.SetVisible(false);
            }
        }

        /// <summary>
        /// Example: Dirty turns true, so the timer stops and the border goes to the fail colour.
        /// Dirty then turns false, so the border shows the success colour and the restarted timer
        /// sets the default colour 3 s later. Events from senders that are not DM are ignored.
        /// </summary>
        protected void OnDataModelPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            DM dataModel = sender as DM;
            if (dataModel != null)
            {
                if (e.PropertyName.Equals("NonVolatileMemoryDirty"))
                {
                    View.WidgetMenu.SetSaveButtonEnabled(dataModel.NonVolatileMemoryDirty);
                }
                else if (e.PropertyName.Equals("Dirty"))
                {
                    if (!dataModel.Dirty)
                    {
                        edgeColorTimer.Stop();
                        View.SetBorderColor(BorderColorSuccess);
                        edgeColorTimer.Start();
                    }
                    else
                    {
                        edgeColorTimer.Stop();
                        View.SetBorderColor(BorderColorFail);
                    }
                }
            }
        }

        /// <summary>
        /// Attached to and detached from PropertyChanging along with the changed handler, but it
        /// does nothing.
        /// </summary>
        protected void OnDataModelPropertyChanging(object sender, PropertyValueChangingEventArgs e)
        {

        }
    }
}
