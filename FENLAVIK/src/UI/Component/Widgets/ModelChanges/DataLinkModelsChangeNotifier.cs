/*
 * Specializes the generic change notifier for DataLinkModel and offers only the application-model
 * constructor.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Model.Main;

namespace FENLAVIK.UI.Component.Widgets.ModelChanges
{
	public class DataLinkModelsChangeNotifier : DataModelChangeNotifier<DataLinkModel>
	{
		public DataLinkModelsChangeNotifier(IApplicationModel applicationModel) : base(applicationModel)
		{
		}
	}
}
