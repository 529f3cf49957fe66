/*
 * Links one trigger logger channel view to its model, copying the channel's name and colour onto
 * the view once at construction.
 */
using System.Windows.Forms;
using FENLAVIK.UI.Model.Logging.TriggerLogger.Channel;
using FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel
{
    public class TriggerLoggerChannelController : ITriggerLoggerChannelController
    {
        public ITriggerLoggerChannelView View { get; private set; }
        public ITriggerLoggerChannelModel Model { get; private set; }


        public TriggerLoggerChannelController(ITriggerLoggerChannelView view, ITriggerLoggerChannelModel model)
        {
            this.View = view;
            this.Model = model;
            // Copied once here, so later changes to Name or Color on the model do not reach the
            // view.
            View.ChannelName = model.Name;
            View.ChannelColor = model.Color;
        }

    }
}
