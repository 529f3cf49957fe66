using FENLAVIK.Models.Data;
using FENLAVIK.UI.Model.Widgets;
using FENLAVIK.UI.Views.Widgets;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;

namespace FENLAVIK.UI.Controllers.Widgets
{
    /// <summary>
    /// An extension of the <see cref="WidgetComponentController{V, M, W}"/>
    /// which manages a <see cref="DataModel"/>.
    /// </summary>
    public abstract class DataModelWidgetComponentController<V, M, DM, W> : WidgetComponentController<V, M, W>
        where V : IBasicComponent 
        where M : IDataModelWidgetModel<DM, W>
        where DM : DataModel 
        where W : Widget
    {
        /// <summary>
        /// Method triggered whenever a new <see cref="DataModel"/> instance is set in the model.
        /// It shoud be used to initialize the view with the new <paramref name="dataModel"/>.
        /// </summary>
        /// <param name="dataModel"></param>
        protected abstract void OnDataModelDisplay(DM dataModel);

        /// <summary>
        /// Method triggered whenever a new <see cref="DataModel"/> instance is set in the model.
        /// It shoud be used to clear the view from the old <paramref name="dataModel"/>.
        /// </summary>
        /// <param name="dataModel"></param>
        protected abstract void OnDataModelClear(DM dataModel);

        /// <summary>
        /// Creates a new instance of <see cref="DataModelWidgetComponentController{V, M, DM, W}"/>.
        /// </summary>
        /// <param name="view">View instance.</param>
        /// <param name="model">Model instance.</param>
        public DataModelWidgetComponentController(V view, M model) : base(view, model) { }

        /// <summary>
        /// Clears the view. This method is called whenever the view is disposed,
        /// this is when the view is removed from the UI layout.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        protected override void OnViewDisposed(object sender, EventArgs e)
        {
            // The base call first detaches the model and widget listeners; afterwards the data
            // model's handlers are removed and the model is disposed, so the controller must not
            // use Model after this.
            base.OnViewDisposed(sender, e);

            var dataModel = this.Model.DataModel;

            if (dataModel != null)
            {
                dataModel.PropertyChanged -= OnDataModelPropertyChanged;
                dataModel.PropertyChanging -= OnDataModelPropertyChanging;
            }

            this.Model.Dispose();
        }

        /// <summary>
        /// Manages the model instance change. Checks whether its data model instance changed,
        /// and removes the listeners from the old value (<config cref="OnModelDataModelChanging(M, M)"/>).
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments containing new and old value.</param>
        protected override void OnModelPropertyChanging(object sender, PropertyValueChangingEventArgs e)
        {
            base.OnModelPropertyChanging(sender, e);

            if (e.PropertyName.Equals(nameof(this.Model.DataModel)))
            {
                // A casting error is thrown if the model raises this event with a value that is
                // not DM; null passes through.
                this.OnModelDataModelChanging((DM)e.OldValue, (DM)e.NewValue);
            }
        }

        /// <summary>
        /// Manages the existing data model changing in the model.
        /// Removes the listeners from the data model old value and triggers the
        /// OnDataModelClear(#M,#M) method.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnModelDataModelChanging(DM oldValue, DM newValue)
        {
            // The old handlers are detached before OnDataModelClear, so the clear step receives no
            // further change events from the old model.
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= OnDataModelPropertyChanged;
                oldValue.PropertyChanging -= OnDataModelPropertyChanging;
                this.OnDataModelClear(oldValue);
            }
        }

        /// <summary>
        /// Manages the model instance change. Checks whether its data model instance has changed,
        /// and register the listeners in the new value (<config cref="OnModelDataModelChanged(M, M)"/>).
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments containing new and old value.</param>
        protected override void OnModelPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);

            if (e.PropertyName.Equals(nameof(this.Model.DataModel)))
            {
                this.OnModelDataModelChanged((DM)e.OldValue, (DM)e.NewValue);
            }
        }

        /// <summary>
        /// Manages the new data model instance in the model.
        /// Registers the listeners in the data model new value and triggers the
        /// OnDataModelDisplay(#M) method.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnModelDataModelChanged(DM oldValue, DM newValue)
        {
            // Display runs before subscribing here, while the widget path subscribes first;
            // setting DataModel to null only clears and never displays.
            if (newValue != null)
            {
                this.OnDataModelDisplay(newValue);
                newValue.PropertyChanged += OnDataModelPropertyChanged;
                newValue.PropertyChanging += OnDataModelPropertyChanging;
            }
        }

        /// <summary>
        /// Triggered whenever a data model property changes.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments,</param>
        protected virtual void OnDataModelPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
        }

        /// <summary>
        /// Triggered whenever a data model property is changing.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments,</param>
        protected virtual void OnDataModelPropertyChanging(object sender, PropertyValueChangingEventArgs e)
        {
        }
    }
}
