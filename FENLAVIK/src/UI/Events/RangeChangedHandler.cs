/*
 * Event delegate that receives the sender and the range-changed arguments.
 */
namespace FENLAVIK.UI.Events
{
    public delegate void RangeChangedHandler(object sender, RangeChangedEventArgs eventArgs);
}
