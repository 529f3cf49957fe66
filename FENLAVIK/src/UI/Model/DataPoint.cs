/*
 * Pairs two values of one type T as mutable X and Y properties.
 */
namespace FENLAVIK.UI.Model
{
    public class DataPoint<T>
    {
        public T X { get; set; }
        public T Y { get; set; }

        public DataPoint(T x, T y)
        {
            X = x;
            Y = y;
        }
    }
}
