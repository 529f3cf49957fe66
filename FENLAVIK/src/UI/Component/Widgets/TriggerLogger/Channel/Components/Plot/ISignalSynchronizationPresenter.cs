/*
 * Collects signal views, which are added and removed one at a time.
 */
namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.Plot
{
    public interface ISignalSynchronizationPresenter
    {
        void AddView(ISignalView view);
        void RemoveView(ISignalView view);
    }
}
