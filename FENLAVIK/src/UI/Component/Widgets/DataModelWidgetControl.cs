using FENLAVIK.UI.Component.Widgets.ModelChanges;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Views.Widgets;
using System;

namespace FENLAVIK.UI.Component.Widgets
{
    /// <summary>
    /// Widget control bound to one data model. Subclasses set DataModelChangeNotifier.DataId; the
    /// notifier then resolves the model in the application's device data model and this control
    /// follows it through OnDataModelChanging and OnDataModelChanged.
    /// </summary>
    public abstract class DataModelWidgetControl<T> : BasicControl, IDataModelWidget<T>
        where T : FENLAVIK.Models.Data.DataModel
    {
        public event EventHandler<T> DataModelChanging;

        public event EventHandler<T> DataModelChanged;

        public IApplicationModel ApplicationModel { get; private set; }

        /// <summary>
        /// The model the notifier currently resolves to, or null. While DataModelChanging runs it
        /// is still the old model; while DataModelChanged runs it is already the new one.
        /// </summary>
        public T DataModel
        {
            get { return DataModelChangeNotifier.DataModel; }
        }

        protected DataModelChangeNotifier<T> DataModelChangeNotifier { get; private set; }

        protected DataModelWidgetControl(IApplicationModel applicationModel)
        {
            ApplicationModel = applicationModel;
            DataModelChangeNotifier = new DataModelChangeNotifier<T>(applicationModel);
            DataModelChangeNotifier.DataModelChanging += DataModelChangeNotifier_DataModelChanging;
            DataModelChangeNotifier.DataModelChanged += DataModelChangeNotifier_DataModelChanged;
        }

        private void DataModelChangeNotifier_DataModelChanging(object sender, T model)
        {
            OnDataModelChanging(model);
        }

        private void DataModelChangeNotifier_DataModelChanged(object sender, T model)
        {
            OnDataModelChanged(model);
        }

        /// <summary>
        /// Called with the outgoing model, which may be null; overrides detach from it and then call
        /// the base, which raises DataModelChanging.
        /// </summary>
        protected virtual void OnDataModelChanging(T model)
        {
            DataModelChanging?.Invoke(this, model);
        }

        /// <summary>
        /// Called with the new model, which may be null; the base raises DataModelChanged.
        /// </summary>
        protected virtual void OnDataModelChanged(T model)
        {
            DataModelChanged?.Invoke(this, model);
        }

        /// <summary>
        /// Disposing the notifier releases the model first, so subclasses detach from it in
        /// OnDataModelChanging, and drops the hook on the application model.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DataModelChangeNotifier.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
