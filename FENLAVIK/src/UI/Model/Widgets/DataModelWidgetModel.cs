using FENLAVIK.Models.Data;
using FENLAVIK.UI.Component.Widgets.ModelChanges;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Xml.Model.Layout.V2;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using System;
using System.Linq;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Widgets
{
    /// <summary>
    /// Represents a data model widget.
    /// </summary>
    /// <typeparam name="M">The type of data model to represent on the widget.</typeparam>
    /// <typeparam name="W">The type of widget that this data model widget model is for.</typeparam>
    public class DataModelWidgetModel<M, W>: 
        WidgetModel<W>, 
        IDataModelWidgetModel<M, W> 
        where M: DataModel
        where W: Widget
    {
        #region Fields

        /// <summary>
        /// The backing field for property <see cref="DataModel"/>.
        /// </summary>
        private M dataModel;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the data model that the widget represents.
        /// </summary>
        public M DataModel
        {
            get { return this.dataModel; }
            protected set { SetProperty(ref this.dataModel, value); }
        }

        /// <summary>
        /// Gets the application model.
        /// </summary>
        public IApplicationModel ApplicationModel { get; private set; }

        /// <summary>
        /// The data model change notifier for dispatching the model changed messages for this widget.
        /// </summary>
        protected DataModelChangeNotifier<M> DataModelChangeNotifier { get; private set; }

        /// <summary>
        /// The widget visitor for selecting the data id from the widget.
        /// </summary>
        protected WidgetVisitor DataIdSelector { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new instance of a <see cref="DataModelWidgetModel{M, W}"/>.
        /// </summary>
        /// <param name="applicationModel">The application model.</param>
        public DataModelWidgetModel(IApplicationModel applicationModel)
        {
            DataIdSelector = new WidgetVisitor();
            ApplicationModel = applicationModel;
            DataModelChangeNotifier = new DataModelChangeNotifier<M>(ApplicationModel);
            // The data model is not known until the notifier raises DataModelChanged after a
            // DataId is assigned. Until then DataModel stays null.
            DataModelChangeNotifier.DataModelChanged += DataModelChangeNotifier_DataModelChanged;
        }

        #endregion

        #region WidgetModel Overrides

        /// <summary>
        /// Occurs when a property of this <see cref="BindableBase"/> has been changed.
        /// </summary>
        /// <param name="sender">The object dispatching the event.</param>
        /// <param name="propertyName">The name of the property that has changed.</param>
        /// <param name="oldValue">The old value for the property.</param>
        /// <param name="newValue">The new value for the property.</param>
        protected override PropertyValueChangedEventArgs OnPropertyChanged(object sender, string propertyName, object oldValue, object newValue)
        {
            var args = base.OnPropertyChanged(sender, propertyName, oldValue, newValue);

            // The widget change is published by the base call first, and only then is the notifier
            // retargeted.
            if (propertyName.Equals("Widget"))
            {
                // The widget has changed, get the new selectors for the new widget.
                DataModelChangeNotifier.DataId = GetDataId(Widget);
            }

            return args;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the data id associated with the given widget.
        /// </summary>
        /// <param name="widget">The widget to retrieve the data id from.</param>
        /// <returns>The data id from the widget.</returns>
        public virtual DataId GetDataId(Widget widget)
        {
            // The result is null when the widget is null or its type yields no ids. It is also null
            // when the visitor returns an empty array.
            return DataIdSelector.GetDataId(widget);
        }

        /// <summary>
        /// Occurs when the a change in data model occurs.
        /// </summary>
        /// <param name="sender">The data model change notifier notifying a data model change.</param>
        /// <param name="e">The new data model that has been changed.</param>
        private void DataModelChangeNotifier_DataModelChanged(object sender, M e)
        {
            // The order matters. The handlers are detached from the outgoing model before the
            // property is reassigned, and attached to the incoming model after. This keeps exactly
            // one model subscribed at a time. Overrides should call the base to keep this balance.
            OnDataModelChanging(DataModel);
            DataModel = e;
            OnDataModelChanged(DataModel);
        }

        /// <summary>
        /// A protected factory method to indicate that the data model has been changed.
        /// <para/>
        /// Derived classes should override this method to perform additional work when the data model has changed.
        /// </summary>
        /// <param name="dataModel">The data model being changed.</param>
        protected virtual void OnDataModelChanging(M dataModel)
        {
            // The check matters because the first change arrives while DataModel is still null,
            // and a later change may set it to null.
            if (dataModel != null)
            {
                dataModel.PropertyChanged -= OnDataModelPropertyChanged;
                dataModel.PropertyChanging -= OnDataModelPropertyChanging;
            }
        }

        /// <summary>
        /// A protected factory method to indicate that the data model has been changed.
        /// <para/>
        /// Derived classes should override this method to perform additional work when the data model has changed.
        /// </summary>
        /// <param name="dataModel">The data model that was changed.</param>
        protected virtual void OnDataModelChanged(M dataModel)
        {
            // A null incoming model, for example after its data id is removed, leaves the widget
            // with no subscriptions.
            if (dataModel != null)
            {
                dataModel.PropertyChanged += OnDataModelPropertyChanged;
                dataModel.PropertyChanging += OnDataModelPropertyChanging;
            }
        }

        /// <summary>
        /// Occurs when a property of the data model has been changed.
        /// </summary>
        /// <param name="sender">The data model dispatching the event.</param>
        /// <param name="e">The event args.</param>
        protected virtual void OnDataModelPropertyChanged(object sender, PropertyValueChangedEventArgs e) { }

        /// <summary>
        /// Occurs when a property of the data model has is changing.
        /// </summary>
        /// <param name="sender">The data model dispatching the event.</param>
        /// <param name="e">The event args.</param>
        protected virtual void OnDataModelPropertyChanging(object sender, PropertyValueChangingEventArgs e) { }

        #endregion

        #region IDisposable Implementation

        // To detect redundant calls
        private bool disposedValue;

        /// <summary>
        /// Disposes of this <see cref="DataModelWidgetModel{M, W}"/>.
        /// </summary>
        /// <param name="disposing">
        /// True (i.e. <see cref="IDisposable.Dispose()"/>) or false (i.e. <see cref="Object.Finalize()"/>).
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // The id is cleared before disposal so that the notifier is released from its
                    // target first. This may raise one last change to null. The current model's
                    // handlers are not detached here.
                    DataModelChangeNotifier.DataId = null;
                    DataModelChangeNotifier.Dispose();
                }

                // The flag is set even when disposing is false, so a later Dispose(true) does
                // nothing.
                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Disposes of this <see cref="DataModelWidgetModel{M, W}"/>.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) 
            // above.
            Dispose(true);
        }

        #endregion

        #region WidgetVisitor

        /// <summary>
        /// Represents a widget visitor for visiting a <see cref="DataModelWidgetModel{M, W}"/>
        /// and retrieving the data id from the widget.
        /// </summary>
        protected class WidgetVisitor: IWidgetVisitor<DataId[]>
        {
            /// <summary>
            /// Retrieves he data id associated with the given widget.
            /// </summary>
            /// <param name="widget">The widget to retrieve the data id from.</param>
            /// <returns>The data id from the widget.</returns>
            public virtual DataId GetDataId(Widget widget)
            {
                // This returns only the first id. A histogram with several links is reduced to
                // one, and one with none yields null.
                return widget?.Accept(this)?.FirstOrDefault();
            }

            /// <summary>
            /// Gets the data ids associated with a widget.
            /// </summary>
            /// <param name="widget">The widget to get the data ids from.</param>
            /// <returns>The data ids from the widget.</returns>
            public virtual DataId[] GetDataIds(Widget widget)
            {
                return widget?.Accept(this);
            }

            /// <summary>
            /// Visits the given widget and retrives the data id associated with it.
            /// </summary>
            /// <param name="widget">The widget to visit and retrieve the data id from.</param>
            /// <returns>The associated data id.</returns>
            public DataId[] Visit(DigitalReadoutWidget widget)
            {
                return null;
            }

            /// <summary>
            /// Visits the given widget and retrives the data id associated with it.
            /// </summary>
            /// <param name="widget">The widget to visit and retrieve the data id from.</param>
            /// <returns>The associated data id.</returns>
            public DataId[] Visit(DriverWidget widget)
            {
                return new DataId[] { widget.Driver };
            }

            /// <summary>
            /// Visits the given widget and retrives the data id associated with it.
            /// </summary>
            /// <param name="widget">The widget to visit and retrieve the data id from.</param>
            /// <returns>The associated data id.</returns>
            public DataId[] Visit(GaugeWidget widget)
            {
                return new DataId[] { widget.DataLink };
            }

            /// <summary>
            /// Visits the given widget and retrives the data id associated with it.
            /// </summary>
            /// <param name="widget">The widget to visit and retrieve the data id from.</param>
            /// <returns>The associated data id.</returns>
            public DataId[] Visit(HistogramWidget widget)
            {
                return widget.DataLinks?.ToArray() ?? new DataId[0];
            }

            /// <summary>
            /// Visits the given widget and retrives the data id associated with it.
            /// </summary>
            /// <param name="widget">The widget to visit and retrieve the data id from.</param>
            /// <returns>The associated data id.</returns>
            public DataId[] Visit(Table1DWidget widget)
            {
                return new DataId[] { (widget as Table1DWidget).Table };
            }

            /// <summary>
            /// Visits the given widget and retrives the data id associated with it.
            /// </summary>
            /// <param name="widget">The widget to visit and retrieve the data id from.</param>
            /// <returns>The associated data id.</returns>
            public DataId[] Visit(Table2DWidget widget)
            {
                return new DataId[] { (widget as Table2DWidget).Table };
            }

            /// <summary>
            /// Visits the given widget and retrives the data id associated with it.
            /// </summary>
            /// <param name="widget">The widget to visit and retrieve the data id from.</param>
            /// <returns>The associated data id.</returns>
            public DataId[] Visit(TriggerLoggerWidget widget)
            {
                return null;
            }
        }

        #endregion
    }
}
