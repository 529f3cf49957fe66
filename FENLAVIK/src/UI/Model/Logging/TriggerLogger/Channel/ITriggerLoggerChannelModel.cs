using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.UI.Model.Logging.TriggerLogger.Data;
using FENLAVIK.Util.ComponentModel;
using System.Drawing;

namespace FENLAVIK.UI.Model.Logging.TriggerLogger.Channel
{
    /// <summary>
    /// One plotted channel of the trigger logger; Id selects its value within each point of the
    /// shared data model.
    /// </summary>
    public interface ITriggerLoggerChannelModel : INotifyPropertyValueChanged
    {
        TriggerLoggerChannelId Id { get; }
        string Name { get; }
        Color Color { get; }
        bool Enabled { get; set; }
        IDataModel<TriggerLoggerPoint> DataModel { get; }
    }
}
