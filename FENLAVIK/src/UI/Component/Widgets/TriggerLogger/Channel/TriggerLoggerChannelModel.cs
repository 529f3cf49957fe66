/*
 * Holds one channel's id, display name and colour together with the data model its samples are
 * read from; all are set once by the constructor, and only Color can change afterwards.
 */
using System.Drawing;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel
{
    public class TriggerLoggerChannelModel : ITriggerLoggerChannelModel
    {
        public int Id { get; private set; }
        public string Name { get; private set; }
        public Color Color { get; set; }
        public Model.IDataModel<Model.TriggerLogger.TriggerLoggerPoint> DataModel { get; private set; }

        public TriggerLoggerChannelModel(Model.DataModel<Model.TriggerLogger.TriggerLoggerPoint> dataModel, int id, string name, Color color)
        {
            DataModel = dataModel;
            Id = id;
            Name = name;
            Color = color;
        }
    }
}
