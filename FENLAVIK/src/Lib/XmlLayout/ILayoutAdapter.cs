/*
 * Contract that takes a Layout and returns an adapted Layout.
 */
namespace FENLAVIK.Lib.XmlLayout
{
    public interface ILayoutAdapter
    {
        Layout Adapt(Layout layout);
    }
}
