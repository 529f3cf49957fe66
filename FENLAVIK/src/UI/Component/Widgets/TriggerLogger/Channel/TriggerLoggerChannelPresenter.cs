/*
 * Connects a channel view to its model by copying the model's name and colour into the view at
 * construction; later changes to the model's Color are not pushed to the view.
 */
using FENLAVIK.UI.Component.Channel.Signal;
using FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.DigitalSignal;
using FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.Plot;
using FENLAVIK.UI.Model;
using System.Drawing;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel
{
    public class TriggerLoggerChannelPresenter : ITriggerLoggerChannelPresenter
    {
        public ITriggerLoggerChannelView View { get; private set; }
        public ITriggerLoggerChannelModel Model { get; private set; }

        public TriggerLoggerChannelPresenter(ITriggerLoggerChannelView view, ITriggerLoggerChannelModel model)
        {
                View = view;
                Model = model;

            View.ChannelName = model.Name;
            View.ChannelColor = model.Color;
        }
    }
}
