/*
 * Tracks a DataId and resolves it to a model object of type M from the application's
 * DeviceDataModel, raising events before and after either the id or the resolved model changes.
 * Resolution is double dispatch: DataId.Accept calls back the matching Visit overload, which looks
 * the id up in the link, driver or table dictionary and casts the result to M. The model is
 * resolved again when DataId is replaced, when the current id's Id property changes, and when the
 * application's DeviceDataModel changes. Dispose detaches from the application and drops all
 * subscribers.
 */
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using System;

namespace FENLAVIK.UI.Component.Widgets.ModelChanges
{
    public class DataModelChangeNotifier<M> :
        IDataIdVisitor<M>,
        IDisposable
        where M : DataModel
    {
        public event EventHandler<DataId> DataIdChanging;
        public event EventHandler<DataId> DataIdChanged;

        public event EventHandler<M> DataModelChanging;
        public event EventHandler<M> DataModelChanged;

        private IApplicationModel ApplicationModel { get; set; }

        private DataId dataId;
        public DataId DataId
        {
            get => dataId;
            set
            {
                // Setting the same instance does nothing, so no events fire and the handler is not
                // attached twice.
                if (dataId != value)
                {
                    // Changing fires with the old id while the handler is still attached, so
                    // listeners can still read the outgoing id.
                    OnDataIdChanging(dataId);
                    // The handler moves from the old id to the new one, so only Id edits on the
                    // current id cause a new lookup.
                    if (dataId != null) { dataId.PropertyChanged -= DataId_PropertyChanged; }
                    dataId = value;
                    if (dataId != null) { dataId.PropertyChanged += DataId_PropertyChanged; }
                    OnDataIdChanged(dataId);
                }
            }
        }

        private void DataId_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Other property changes on the id leave the resolved model untouched.
            if (e.PropertyName.Equals(nameof(DataId.Id)))
            {
                DataModel = DataId?.Accept(this);
            }
        }

        private M dataModel;
        public M DataModel
        {
            get => dataModel;
            private set
            {
                // Model events fire only when the resolved instance differs, e.g. a
                // DeviceDataModel change that still maps the id to the same object raises nothing.
                if (dataModel != value)
                {
                    OnDataModelChanging(dataModel);
                    dataModel = value;
                    OnDataModelChanged(dataModel);
                }
            }
        }

        public DataModelChangeNotifier(IApplicationModel applicationModel) :
            this(applicationModel, (DataId)null)
        {
        }

        /// <summary>
        /// applicationModel must be non-null: it is dereferenced on subscription, and during the
        /// DataId assignment the lookup reads it when dataId is non-null.
        /// </summary>
        public DataModelChangeNotifier(IApplicationModel applicationModel, DataId dataId)
        {
            ApplicationModel = applicationModel;
            // This runs before anyone can subscribe, so the first resolution raises events to no
            // listeners.
            DataId = dataId;

            ApplicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
        }

        private void ApplicationModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(IApplicationModel.DeviceDataModel)))
            {
                DataModel = DataId?.Accept(this);
            }
        }

        protected void OnDataIdChanging(DataId dataId) => DataIdChanging?.Invoke(this, dataId);

        /// <summary>
        /// DataIdChanged fires before the lookup, so its handlers still see the previous DataModel.
        /// </summary>
        protected void OnDataIdChanged(DataId dataId)
        {
            DataIdChanged?.Invoke(this, dataId);
            DataModel = dataId?.Accept(this);
        }

        protected void OnDataModelChanging(M dataModel) => DataModelChanging?.Invoke(this, dataModel);
        protected void OnDataModelChanged(M dataModel) => DataModelChanged?.Invoke(this, dataModel);

        public M Visit(DataLink dataLink)
        {
            // The lookup key is this notifier's DataId.Id, and the as-cast yields null when the
            // found model is not an M, as with a missing key or a missing DeviceDataModel.
            M dataModel = null;
            DataLinkModel dataLinkModel;
            if (ApplicationModel.DeviceDataModel != null &&
                ApplicationModel.DeviceDataModel.AllDataLinks.TryGetValue(DataId.Id, out dataLinkModel))
            {
                dataModel = dataLinkModel as M;
            }
            return dataModel;
        }

        public M Visit(FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel.Driver dataLink)
        {
            M dataModel = null;
            DriverModel driverModel;
            if (ApplicationModel.DeviceDataModel != null &&
                ApplicationModel.DeviceDataModel.AllDrivers.TryGetValue(DataId.Id, out driverModel))
            {
                dataModel = driverModel as M;
            }
            return dataModel;
        }

        public M Visit(FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel.Table dataLink)
        {
            M dataModel = null;
            TableModel tableModel;
            if (ApplicationModel.DeviceDataModel != null &&
                ApplicationModel.DeviceDataModel.AllTables.TryGetValue(DataId.Id, out tableModel))
            {
                dataModel = tableModel as M;
            }
            return dataModel;
        }

        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            // Guards repeated Dispose calls, which do nothing after the first.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Clearing the id sends subscribers a last change notification, with a null
                    // model, before they are removed below.
                    DataId = null;
                    DataModel = default(M);

                    // Detaching here stops the application model from holding a reference to this
                    // notifier.
                    ApplicationModel.PropertyChanged -= ApplicationModel_PropertyChanged;
                    if (DataId != null) { DataId.PropertyChanged -= DataId_PropertyChanged; }

                    // Nulling the events releases every subscriber handler this notifier still
                    // references.
                    DataIdChanging = null;
                    DataIdChanged = null;
                    DataModelChanging = null;
                    DataModelChanged = null;
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
