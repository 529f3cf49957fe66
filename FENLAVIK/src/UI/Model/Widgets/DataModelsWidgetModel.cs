using FENLAVIK.UI.Component.Widgets.ModelChanges;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Models.Data;
using FENLAVIK.Xml.Model.Layout.V2;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using System;
using System.Linq;

namespace FENLAVIK.UI.Model.Widgets
{
    /// <summary>
    /// Represents a data models widget.
    /// </summary>
    /// <typeparam name="M">The type of data model to represent on the widget.</typeparam>
    /// <typeparam name="W">The type of widget that this data models widget model is for.</typeparam>
    public class DataModelsWidgetModel<M, W>: 
        WidgetModel<W>, IDataModelsWidgetModel<M, W>
        where M: DataModel
        where W: Widget
    {
        #region Fields

        /// <summary>
        /// The backing field for property <see cref="DataModels"/>.
        /// </summary>
        private M[] dataModels = new M[0];

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the data models that the widget represents.
        /// </summary>
        public M[] DataModels
        {
            get { return this.dataModels; }
            protected set { SetProperty(ref this.dataModels, value); }
        }

        /// <summary>
        /// Gets the application model.
        /// </summary>
        public IApplicationModel ApplicationModel { get; private set; }

        /// <summary>
        /// The data models change notifier for dispatching the model changed messages for this widget.
        /// </summary>
        protected DataModelsChangeNotifier<M> DataModelsChangeNotifier { get; private set; }

        /// <summary>
        /// The widget visitor for selecting the data id from the widget.
        /// </summary>
        protected WidgetVisitor DataIdSelector { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new instance of a <see cref="DataModelsWidgetModel{M, W}"/>.
        /// </summary>
        /// <param name="applicationModel">The application model.</param>
        public DataModelsWidgetModel(IApplicationModel applicationModel)
        {
            DataIdSelector = new WidgetVisitor();
            ApplicationModel = applicationModel;

            // Listen for when data models are either added or removed from the model container.
            DataModelsChangeNotifier = new DataModelsChangeNotifier<M>(ApplicationModel);
            DataModelsChangeNotifier.DataModelAdded += DataModelsChangeNotifier_DataModelAdded;
            DataModelsChangeNotifier.DataModelRemoved += DataModelsChangeNotifier_DataModelRemoved;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the event when a data model has been added to the model container.
        /// </summary>
        /// <param name="sender">The data models change notifier dispatching the event.</param>
        /// <param name="dataModel">The data model that has been added to the application.</param>
        private void DataModelsChangeNotifier_DataModelAdded(object sender, M dataModel)
        {
            dataModel.PropertyChanged += OnDataModelPropertyChanged;
            dataModel.PropertyChanging += OnDataModelPropertyChanging;

            // The array is rebuilt rather than appended in place so that assigning DataModels goes
            // through SetProperty and raises a change notification with a new reference.
            var list = this.dataModels.ToList();
            list.Add(dataModel);
            // Nothing here stops the same model from being added twice. A repeated add would
            // subscribe the handlers again and put a duplicate entry in the array.
            DataModels = list.ToArray();
        }

        /// <summary>
        /// Handles the event when a data model has been removed from the model container.
        /// </summary>
        /// <param name="sender">The data models change notifier dispatching the event.</param>
        /// <param name="dataModel">The data model that has been removed from the application.</param>
        private void DataModelsChangeNotifier_DataModelRemoved(object sender, M dataModel)
        {
            dataModel.PropertyChanged -= OnDataModelPropertyChanged;
            dataModel.PropertyChanging -= OnDataModelPropertyChanging;

            // The handlers are detached before the list is rebuilt. List.Remove drops only the
            // first matching entry and does nothing if the model is absent, but the array is still
            // replaced and a change is still raised.
            var list = this.dataModels.ToList();
            list.Remove(dataModel);
            DataModels = list.ToArray();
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
            // The base call runs first, so the widget property change has been published before
            // the data ids are recomputed.
            var args = base.OnPropertyChanged(sender, propertyName, oldValue, newValue);

            // Only a change to the Widget property changes which data ids are tracked. Any other
            // property passes straight through.
            if (propertyName.Equals("Widget"))
            {
                // The widget has changed, get the new data ids for the new widget.
                DataModelsChangeNotifier.RemoveDataIds(GetDataIds(oldValue as W));
                // The removal takes its ids from oldValue and the addition from newValue. For a
                // widget whose visitor returns null, such as a digital readout or trigger logger,
                // the matching call receives null.
                DataModelsChangeNotifier.AddDataIds(GetDataIds(newValue as W));
            }

            return args;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the data ids associated with the given widget.
        /// </summary>
        /// <param name="widget">The widget to retrieve the data id from.</param>
        /// <returns>The data id from the widget.</returns>
        public virtual DataId[] GetDataIds(Widget widget)
        {
            // The result may be null, either when the widget is null or when the visitor has no
            // ids for that widget type.
            return DataIdSelector.GetDataIds(widget);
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

        #region  IDisposable Implementation

        // To detect redundant calls
        private bool disposedValue;

        /// <summary>
        /// Disposes of this <see cref="DataModelsWidgetModel{M, W}"/>.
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
                    // The tracked ids are cleared before the notifier is disposed, so the notifier
                    // is emptied first. Handlers already attached to the data models are not
                    // detached here.
                    DataModelsChangeNotifier.SetDataIds(null);
                    DataModelsChangeNotifier.Dispose();
                }

                // The flag is set even when disposing is false, so a later Dispose(true) does
                // nothing.
                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Disposes of this <see cref="DataModelsWidgetModel{M, W}"/>.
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
        /// Represents a widget visitor for visiting a <see cref="DataModelsWidgetModel{M, W}"/>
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
                // This returns null when Accept returns an empty array, as a histogram with no
                // links does, and for widgets that yield null.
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
                // This always yields a one-element array, even when Driver is null, so callers can
                // receive a null entry.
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
                // An empty array stands in for missing links, so this visitor never returns null
                // for a histogram.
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
