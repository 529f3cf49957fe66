using FENLAVIK.UI.Model.Widgets;
using FENLAVIK.UI.Views.Widgets;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;

namespace FENLAVIK.UI.Controllers.Widgets
{
    /// <summary>
    /// Controller abstraction class for a widget component.
    /// </summary>
    /// <typeparam name="V">View instance.</typeparam>
    /// <typeparam name="M">Model instance.</typeparam>
    /// <typeparam name="W">Widget instance.</typeparam>
    public abstract class WidgetComponentController<V, M, W>
        where V : IBasicComponent
        where M : IWidgetModel<W>
        where W : Widget
    {
        /// <summary>
        /// Method triggered whenever a new <see cref="Widget"/> instance is set in the model.
        /// It shoud be used to initialize the view with the new <paramref name="newWidget"/>.
        /// </summary>
        /// <param name="newWidget"></param>
        protected abstract void OnWidgetDisplay(W newWidget);

        /// <summary>
        /// Method triggered whenever a new <see cref="Widget"/> instance is set in the model.
        /// It shoud be used to clear the view with the <paramref name="oldWidget"/>.
        /// </summary>
        /// <param name="oldWidget"></param>
        protected abstract void OnWidgetClear(W oldWidget);

        /// <summary>
        /// Holds the View instance.
        /// </summary>
        public V View { get; private set; }

        /// <summary>
        /// Holds the Model instance.
        /// </summary>
        public M Model { get; private set; }

        /// <summary>
        /// Constructs a new <see cref="WidgetComponentController{V, M, W}"/>.
        /// </summary>
        /// <param name="view">View instance.</param>
        /// <param name="model">Model instance.</param>
        public WidgetComponentController(V view, M model)
        {
            // Both null checks come before any field is set or any event is subscribed, so a
            // failed construction leaves no handlers behind.
            if (view == null)
                throw new NullReferenceException("View is null");

            if (model == null)
                throw new NullReferenceException("Model is null");

            this.View = view;
            this.Model = model;

            this.View.Enter += this.OnViewEnter;
            this.View.Leave += this.OnViewLeave;
            this.View.Disposed += this.OnViewDisposed;

            // Both model events are needed: Changing carries the outgoing widget so it can be
            // detached, and Changed carries the incoming one.
            this.Model.PropertyChanging += this.OnModelPropertyChanging;
            this.Model.PropertyChanged += this.OnModelPropertyChanged;
        }

        /// <summary>
        /// View leave event. To be implemented by subclasses.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnViewLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// View enter event. To be implemented by subclasses.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnViewEnter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clears the view. This method is called whenever the view is disposed,
        /// this is when the view is removed from the UI layout.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnViewDisposed(object sender, EventArgs e)
        {
            // Detaching every handler lets the view, model and widget be collected without this
            // controller staying referenced; subclasses overriding this must call the base.
            View.Disposed -= this.OnViewDisposed;
            View.Enter -= this.OnViewEnter;
            View.Leave -= this.OnViewLeave;

            this.Model.PropertyChanging -= this.OnModelPropertyChanging;
            this.Model.PropertyChanged -= this.OnModelPropertyChanged;

            var widget = this.Model.Widget;

            if (widget != null)
            {
                widget.PropertyChanging -= OnWidgetPropertyChanging;
                widget.PropertyChanged -= OnWidgetPropertyChanged;
            }
        }

        /// <summary>
        /// Manages the model instance change.
        /// Removes the listeners from the widget old value and triggers the
        /// OnWidgetClear(#M,#M) method.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnModelWidgetChanging(W oldValue, W newValue)
        {
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= OnWidgetPropertyChanged;
                oldValue.PropertyChanging -= OnWidgetPropertyChanging;
                this.OnWidgetClear(oldValue);
            }
        }

        /// <summary>
        /// Manages the new widget instance in the model.
        /// Registers the listeners in the widget new value and triggers the
        /// OnWidgetDisplay(#M) method.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnModelWidgetChanged(W oldValue, W newValue)
        {
            if (newValue != null)
            {
                // Listeners are attached before OnWidgetDisplay, so changes made during display
                // are seen by OnWidgetPropertyChanged.
                newValue.PropertyChanged += OnWidgetPropertyChanged;
                newValue.PropertyChanging += OnWidgetPropertyChanging;
                this.OnWidgetDisplay(newValue);
            }
        }

        /// <summary>
        /// Manages the model instance change.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments containing new and old value.</param>
        protected virtual void OnModelPropertyChanging(object sender, PropertyValueChangingEventArgs e)
        {
            // Only the Widget property is acted on here; subclasses extend this for other
            // properties and must call the base.
            if (e.PropertyName.Equals(nameof(this.Model.Widget)))
            {
                this.OnModelWidgetChanging((W)e.OldValue, (W)e.NewValue);
            }
        }

        /// <summary>
        /// Manages the model instance change.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments containing new and old value.</param>
        protected virtual void OnModelPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(this.Model.Widget)))
            {
                this.OnModelWidgetChanged((W)e.OldValue, (W)e.NewValue);
            }
        }

        /// <summary>
        /// Triggered whenever a widget property changes.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments,</param>
        protected virtual void OnWidgetPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
        }

        /// <summary>
        /// Triggered whenever a widget property is changing.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments,</param>
        protected virtual void OnWidgetPropertyChanging(object sender, PropertyValueChangingEventArgs e)
        {
        }
    }
}
