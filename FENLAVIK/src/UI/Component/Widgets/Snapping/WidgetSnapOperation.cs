/*
 * Internal snap operations: a move, or a resize from the left, right or bottom edge.
 */
namespace FENLAVIK.UI.Component.Widgets.Snapping
{
    internal enum WidgetSnapOperation
    {
        Move = 0,
        ResizeLeft = 1,
        ResizeRight = 2,
        ResizeBottom = 3
    }
}
