/*
 * Read-only description of one channel: id, name, color and its TriggerLoggerPoint data model.
 */
using FENLAVIK.UI.Model;
using FENLAVIK.UI.Model.TriggerLogger;
using System.Drawing;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel
{
    public interface ITriggerLoggerChannelModel
    {
        int Id { get; }
        string Name { get; }
        Color Color { get; }
        IDataModel<TriggerLoggerPoint> DataModel { get; }
    }
}
