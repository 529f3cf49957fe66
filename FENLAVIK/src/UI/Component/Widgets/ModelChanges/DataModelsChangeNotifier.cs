using System;
using System.Collections.Generic;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;

namespace FENLAVIK.UI.Component.Widgets.ModelChanges
{
	/// <summary>
	/// Tracks layout DataIds by their ushort id. Each id resolves, through the Visit overloads, to
	/// a model of type M in the current device data model. Adds and removals are reported as
	/// events.
	/// </summary>
	public class DataModelsChangeNotifier<M> : IDataIdVisitor<M>, IDisposable where M : DataModel
	{
		private Dictionary<ushort, DataId> dataIds = new Dictionary<ushort, DataId>();

		private Dictionary<ushort, M> dataModels = new Dictionary<ushort, M>();

		public event EventHandler<M>? DataModelAdded;

		public event EventHandler<M>? DataModelRemoved;

		private IApplicationModel ApplicationModel { get; set; }

		public DataModelsChangeNotifier(IApplicationModel applicationModel)
		{
			ApplicationModel = applicationModel;
			ApplicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
		}

		/// <summary>
		/// When DeviceDataModel is replaced, every tracked id is resolved again. A different
		/// instance raises Removed for the old model before Added for the new one. The same
		/// instance raises nothing.
		/// </summary>
		private void ApplicationModel_PropertyChanged(object? sender, PropertyValueChangedEventArgs e)
		{
			if (e.PropertyName.Equals(nameof(ApplicationModel.DeviceDataModel)))
			{
				foreach (ushort id in dataIds.Keys)
				{
					DataId dataId = dataIds[id];
					dataModels.TryGetValue(id, out M? oldDataModel);

					// get the corresponding model according to the new data model
					// if the new data model does not contain the corresponding model, null
					M? newDataModel = dataId?.Accept(this);
					// old and new data models are not equal
					if (!ReferenceEquals(oldDataModel, newDataModel))
					{
						// remove the existing outdated model if present
						if (oldDataModel != null)
						{
							// Only dataModels is changed here, so the enumeration over
							// dataIds.Keys stays valid.
							dataModels.Remove(id);
							OnDataModelRemoved(oldDataModel);
						}
						// add new data model if it exists
						if (newDataModel != null)
						{
							dataModels.Add(id, newDataModel);
							OnDataModelAdded(newDataModel);
						}
					}
				}
			}
		}

		protected void OnDataModelAdded(M dataModel)
		{
			DataModelAdded?.Invoke(this, dataModel);
		}


		protected void OnDataModelRemoved(M dataModel)
		{
			DataModelRemoved?.Invoke(this, dataModel);
		}

		/// <summary>
		/// Raises Removed for every current model before clearing, then detaches all DataId
		/// listeners. A null array leaves the notifier empty.
		/// </summary>
		public void SetDataIds(DataId[]? newDataIds)
		{
			// clear datamodels
			foreach (M dataModel in dataModels.Values)
			{
				OnDataModelRemoved(dataModel);
			}

			dataModels.Clear();

			// clear dataIds
			foreach (DataId dataId in dataIds.Values)
			{
				RemoveDataIdListeners(dataId);
			}

			dataIds.Clear();

			if (newDataIds == null)
			{
				return;
			}

			foreach (DataId dataId in newDataIds)
			{
				AddDataId(dataId);
			}
		}

		/// <summary>
		/// Adds a DataId and its listeners
		/// </summary>
		/// <param name="dataId">The DataId</param>
		public void AddDataId(DataId dataId)
		{
			// Null entries are ignored.
			if (dataId == null)
			{
				return;
			}

			AddDataIdListeners(dataId);
			TrackDataId(dataId);
		}

		/// <summary>
		/// Stores the DataId under its id and raises Added for the model it resolves to, unless a
		/// model is already tracked under that id.
		/// </summary>
		private void TrackDataId(DataId dataId)
		{
			dataIds[dataId.Id] = dataId;
			M? dataModel = dataId.Accept(this);
			if (dataModel != null && !dataModels.ContainsKey(dataId.Id))
			{
				dataModels.Add(dataId.Id, dataModel);
				OnDataModelAdded(dataModel);
			}
		}

		/// <summary>
		/// Drops the entries under the DataId's id and raises Removed for its model.
		/// </summary>
		private void UntrackDataId(DataId dataId)
		{
			dataIds.Remove(dataId.Id);
			if (dataModels.TryGetValue(dataId.Id, out M? dataModel))
			{
				dataModels.Remove(dataId.Id);
				OnDataModelRemoved(dataModel);
			}
		}

		/// <summary>
		/// Adds multiples DataIds and their listeners
		/// </summary>
		/// <param name="dataIds">The eventual multiple DataIds</param>
		public void AddDataIds(DataId[]? dataIds)
		{
			if (dataIds == null)
			{
				return;
			}
			foreach (DataId dataId in dataIds)
			{
				AddDataId(dataId);
			}
		}

		/// <summary>
		/// Both events are needed to move a model when its Id changes. Changing drops the entry
		/// under the old id, and Changed adds it under the new one.
		/// </summary>
		public void AddDataIdListeners(DataId dataId)
		{
			dataId.PropertyChanged += DataId_PropertyChanged;
			dataId.PropertyChanging += DataId_PropertyChanging;
		}

		/// <summary>
		/// Removes a DataId and its listeners
		/// </summary>
		/// <param name="dataId">The DataId</param>
		public void RemoveDataId(DataId dataId)
		{
			if (dataId == null)
			{
				return;
			}
			RemoveDataIdListeners(dataId);
			UntrackDataId(dataId);
		}

		/// <summary>
		///  Removes multiple DataId and its listeners
		/// </summary>
		/// <param name="dataIds">The DataIds</param>
		public void RemoveDataIds(DataId[]? dataIds)
		{
			if (dataIds == null)
			{
				return;
			}
			foreach (DataId dataId in dataIds)
			{
				RemoveDataId(dataId);
			}
		}

		public void RemoveDataIdListeners(DataId dataId)
		{
			dataId.PropertyChanged -= DataId_PropertyChanged;
			dataId.PropertyChanging -= DataId_PropertyChanging;
		}

		private void DataId_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
		{
			DataId dataId = (DataId)sender;
			if (e.PropertyName.Equals(nameof(DataId.Id)))
			{
				// The entry comes back under the new id, and Added is raised for its model.
				TrackDataId(dataId);
			}
		}

		private void DataId_PropertyChanging(object sender, PropertyValueChangingEventArgs e)
		{
			DataId dataId = (DataId)sender;
			if (e.PropertyName.Equals(nameof(DataId.Id)))
			{
				// Removing an id that isn't present does nothing.
				UntrackDataId(dataId);
			}
		}

		/// <summary>
		/// Returns null when there is no device data model, when the id isn't found, or when the
		/// found model isn't an M.
		/// </summary>
		public M? Visit(DataLink dataLink)
		{
			M? dataModel = null;
			if (ApplicationModel.DeviceDataModel != null && ApplicationModel.DeviceDataModel.AllDataLinks.TryGetValue(dataLink.Id, out DataLinkModel dataLinkModel))
			{
				dataModel = dataLinkModel as M;
			}
			return dataModel;
		}

		public M? Visit(FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel.Driver dataLink)
		{
			M? dataModel = null;
			if (ApplicationModel.DeviceDataModel != null && ApplicationModel.DeviceDataModel.AllDrivers.TryGetValue(dataLink.Id, out DriverModel driverModel))
			{
				dataModel = driverModel as M;
			}
			return dataModel;
		}

		public M? Visit(FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel.Table dataLink)
		{
			M? dataModel = null;
			if (ApplicationModel.DeviceDataModel != null && ApplicationModel.DeviceDataModel.AllTables.TryGetValue(dataLink.Id, out TableModel tableModel))
			{
				dataModel = tableModel as M;
			}
			return dataModel;
		}

		#region IDisposable
		private bool disposedValue;

		/// <summary>
		/// Raises Removed for every remaining model and detaches all listeners. disposedValue makes
		/// later calls do nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					foreach (DataId dataId in dataIds.Values)
					{
						RemoveDataIdListeners(dataId);
					}
					dataIds.Clear();

					foreach (M dataModel in dataModels.Values)
					{
						OnDataModelRemoved(dataModel);
					}
					dataModels.Clear();

					ApplicationModel.PropertyChanged -= ApplicationModel_PropertyChanged;
				}

				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
		}
		#endregion
	}
}
