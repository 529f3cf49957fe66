/*
 * Lets a data model dispatch itself to a visitor that returns T.
 */
namespace FENLAVIK.Models.Data
{
	public interface IDataModel
	{
		T Accept<T>(IDataModelVisitor<T> visitor);
	}
}
