/*
 * Exposes the trigger logger model behind a trigger logger layout widget and reports property
 * value changes to listeners.
 */
using FENLAVIK.Models;
using FENLAVIK.UI.Model.Logging.TriggerLogger;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;

namespace FENLAVIK.UI.Model.Widgets.TriggerLogger
{
    public interface ITriggerLoggerWidgetModel : IWidgetModel<TriggerLoggerWidget>, INotifyPropertyValueChanged
    {
        ITriggerLoggerModel TriggerLoggerModel { get; }
    }
}
