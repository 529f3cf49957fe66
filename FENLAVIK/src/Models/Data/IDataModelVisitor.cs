/*
 * One Visit per data model kind. Because T is declared out, a visitor returning string can be used
 * where a visitor returning object is expected.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.Models.Data
{
	public interface IDataModelVisitor<out T>
	{
		T Visit(DataLinkModel dataLinkModel);

		T Visit(TableModel tableModel);

		T Visit(DriverModel driverModel);
	}
}
