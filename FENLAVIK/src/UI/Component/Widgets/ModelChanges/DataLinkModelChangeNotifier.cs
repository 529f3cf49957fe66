/*
 * Fixes the change notifier's model type to DataLinkModel and passes the application model, plus
 * an optional DataId, straight to the base constructors.
 */
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using FENLAVIK.Models.Data.DataLink;

namespace FENLAVIK.UI.Component.Widgets.ModelChanges
{
	public class DataLinkModelChangeNotifier : DataModelChangeNotifier<DataLinkModel>
	{
		public DataLinkModelChangeNotifier(IApplicationModel applicationModel) : base(applicationModel)
		{

		}

		public DataLinkModelChangeNotifier(IApplicationModel applicationModel, DataId dataId) : base(applicationModel, dataId)
		{
		
		}
	}
}
