/*
 * A visitor over each data model kind that produces a comparison report, plus a direct comparison
 * against a given DataModel.
 */
namespace FENLAVIK.Models.Data.Comparison
{
	public interface IDataModelComparator : IDataModelVisitor<DataModelComparisonReport>
	{
		DataModelComparisonReport CompareToDataModel(DataModel model);
	}
}
