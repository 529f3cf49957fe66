/*
 * Event delegate that receives the sender and the preview range-changed arguments.
 */
namespace FENLAVIK.UI.Events
{
    public delegate void PreviewRangeChangedHandler(object sender, PreviewRangeChangedEventArgs eventArgs);
}
