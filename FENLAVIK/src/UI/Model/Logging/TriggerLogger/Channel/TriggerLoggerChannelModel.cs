/*
 * Describes one trigger logger channel. Its id, name, colour and data are fixed at construction,
 * and only Enabled can change, raising a property change through SetProperty.
 */
using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.UI.Model.Logging.TriggerLogger.Data;
using FENLAVIK.Util.ComponentModel;
using System.Drawing;

namespace FENLAVIK.UI.Model.Logging.TriggerLogger.Channel
{
    public class TriggerLoggerChannelModel : RecursiveBindableBase, ITriggerLoggerChannelModel
    {
        private bool enabled;

        public TriggerLoggerChannelId Id { get; private set; }
        public string Name { get; private set; }
        public Color Color { get; private set; }
        public IDataModel<TriggerLoggerPoint> DataModel { get; private set; }

        public bool Enabled
        {
            get { return enabled; }
            set { SetProperty(ref enabled, value); }
        }

        public TriggerLoggerChannelModel(TriggerLoggerModel owner, TriggerLoggerChannelId id, string name, Color color, bool enabled)
        {
            // The owning logger model itself is the channel's data, so it must implement
            // IDataModel<TriggerLoggerPoint>.
            DataModel = owner;
            Id = id;
            Name = name;
            Color = color;
            // The field is set without SetProperty, so construction raises no change notification.
            this.enabled = enabled;
        }
    }
}
