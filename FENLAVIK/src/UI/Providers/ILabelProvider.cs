/*
 * Turns an object into a display label, with an overload that takes a format string.
 */
namespace FENLAVIK.UI.Providers
{
    public interface ILabelProvider
    {
        string GetLabel(object obj);
        string GetLabel(string format, object obj);
    }
}
