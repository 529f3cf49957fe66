/*
 * Generic event delegate carrying array value change arguments for element type T.
 */
namespace FENLAVIK.Models.Data
{
	public delegate void ArrayValuesChangedEventHandler<T>(object sender, ArrayValuesChangedEventArgs<T> e);
}
