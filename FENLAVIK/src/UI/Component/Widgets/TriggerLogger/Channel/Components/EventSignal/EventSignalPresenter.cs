using FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.DigitalSignal;
using FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.Plot;
using FENLAVIK.UI.Model;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.EventSignal
{
    /// <summary>
    /// <see cref="ISignalPresenter"/> concrete implementation that handles Event type of signal
    /// </summary>
    public class EventSignalPresenter : SquareSignalPresenter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventSignalPresenter"/> class
        /// </summary>
        public EventSignalPresenter(ISignalView view, ITriggerLoggerChannelModel model)
        : base(view, model)
        {
        }

        /// <summary>
        /// Handle the area selected of related view
        /// </summary>
        /// <param name="p1"> The starting point of the selected area </param>
        /// <param name="p2"> The ending point of the selected area </param>
        public override void AreaSelected(DataPoint<double> p1, DataPoint<double> p2)
        {
        }

        /// <summary>
        /// Handle deselecting the area of related view
        /// </summary>
        /// <param name="p1"> The starting point of the selected area </param>
        /// <param name="p2"> The ending point of the selected area </param>
        public override void AreaDeselected(DataPoint<double> p1, DataPoint<double> p2)
        {
        }
    }
}
