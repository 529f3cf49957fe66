using FENLAVIK.UI.Model.Logging.TriggerLogger;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;

namespace FENLAVIK.UI.Model.Widgets.TriggerLogger
{
    /// <summary>
    /// Represents a trigger logger widget.
    /// </summary>
    public class TriggerLoggerWidgetModel: WidgetModel<TriggerLoggerWidget>, ITriggerLoggerWidgetModel
    {
        #region Properties

        /// <summary>
        /// Gets the application model.
        /// </summary>
        public IApplicationModel ApplicationModel { get; private set; }

        /// <summary>
        /// Gets the trigger logger model.
        /// </summary>
        public ITriggerLoggerModel TriggerLoggerModel
        {
            // This is read through the application model on every access, so it always reflects
            // the current logger instance. It throws if the constructor received null.
            get { return ApplicationModel.TriggerLoggerModel; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new instance of <see cref="TriggerLoggerWidgetModel"/>.
        /// </summary>
        /// <param name="applicationModel">The application model.</param>
        public TriggerLoggerWidgetModel(IApplicationModel applicationModel)
        {
            // No other state is kept. A trigger-logger widget has no data ids, so it reaches the
            // shared logger only through the application model.
            ApplicationModel = applicationModel;
        }

        #endregion
    }
}
