/*
 * Layout direction choice for the MultiDro widgets: vertical or horizontal.
 */
namespace FENLAVIK.UI.Component.Widgets.MultiDro
{
    public enum Alignment
    {
        Vertical,
        Horizontal
    }
}
