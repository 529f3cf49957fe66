/*
 * Pairs a trigger-logger channel view with its channel model. Neither property has a setter here,
 * unlike in ISignalController.
 */
using FENLAVIK.UI.Model.Logging.TriggerLogger.Channel;
using FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel;

namespace FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel
{
    public interface ITriggerLoggerChannelController
    {
        ITriggerLoggerChannelView View { get; }

        ITriggerLoggerChannelModel Model { get; }
    }
}
