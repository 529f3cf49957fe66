/*
 * Base class tying one driver parameter view to a model whose value has type T. The constructor
 * subscribes to the view's disposal and the model's property changes, and disposal removes both.
 * Overrides of OnViewDisposed call this base first. A change of the property named "Value" is
 * passed to the subclass's OnValueChanged.
 */
using FENLAVIK.UI.Model.Widgets.Driver.DriverParam;
using FENLAVIK.UI.Views.Widgets.Driver.DriverParam;
using FENLAVIK.Util.ComponentModel;
using System;

namespace FENLAVIK.UI.Controllers.Widgets.Driver.DriverParam
{
    public abstract class DriverParamController<V,M,T> where V : IDriverComponent where M : IDriverParamWidgetModel<T>
    {
        protected V View { get; private set; }

        protected M Model { get; private set; }

        public DriverParamController(V view, M model)
        {
            this.View = view;
            this.Model = model;

            this.View.Disposed += OnViewDisposed;
            this.Model.PropertyChanged += OnModelPropertyChanged;
        }

        protected virtual void OnViewDisposed(object sender, EventArgs e)
        {
            this.View.Disposed -= OnViewDisposed;
            this.Model.PropertyChanged -= OnModelPropertyChanged;
        }

        protected virtual void OnModelPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Value"))
            {
                // NewValue is unboxed to T, so a value of any other type throws
                // InvalidCastException.
                OnValueChanged((T)e.NewValue);
            }
        }

        public abstract void OnValueChanged(T value);
    }
}
