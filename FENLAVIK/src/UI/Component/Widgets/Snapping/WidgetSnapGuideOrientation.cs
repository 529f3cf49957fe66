/*
 * Internal snap guide orientations with explicit values: vertical is 0 and horizontal is 1.
 */
namespace FENLAVIK.UI.Component.Widgets.Snapping
{
    internal enum WidgetSnapGuideOrientation
    {
        Vertical = 0,
        Horizontal = 1
    }
}
