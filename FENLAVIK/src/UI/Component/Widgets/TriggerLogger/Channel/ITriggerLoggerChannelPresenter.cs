/*
 * Pairs one channel view with its channel model.
 */
namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel
{
    public interface ITriggerLoggerChannelPresenter
    {
        ITriggerLoggerChannelView View { get; }
        ITriggerLoggerChannelModel Model { get; }
    }
}
