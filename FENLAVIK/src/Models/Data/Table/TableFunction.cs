/*
 * Table functions; Normal is the implicit zero and so the default.
 */
namespace FENLAVIK.Models.Data.Table
{
	public enum TableFunction
	{
		Normal,
		PercentTrim,
	}
}
