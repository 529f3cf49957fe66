/*
 * Reads a float value from an object and converts raw floats into display values.
 */
namespace FENLAVIK.UI.Providers
{
    public interface IValueProvider
    {
        float GetValue(object obj);
        float GetDisplayValue(float rawValue);
    }
}
