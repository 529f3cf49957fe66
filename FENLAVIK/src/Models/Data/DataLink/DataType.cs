/*
 * Kinds of data-link values; Normal is the implicit zero and so the default.
 */
namespace FENLAVIK.Models.Data.DataLink
{
	public enum DataType
	{
		Normal,
		TrimModPercent,
		Percent,
		ADCRaw
	}
}
