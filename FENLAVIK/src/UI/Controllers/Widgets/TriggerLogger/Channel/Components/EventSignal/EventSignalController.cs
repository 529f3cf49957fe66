/*
 * Reuses the square-signal controller for event signals, handing the view and model to its base,
 * while ignoring area selection.
 */
using FENLAVIK.UI.Model;
using FENLAVIK.UI.Model.Logging.TriggerLogger.Channel;
using FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel.Components.DigitalSignal;
using FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel.Components.Plot;

namespace FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel.Components.EventSignal {
	public class EventSignalController : SquareSignalController {
		public EventSignalController(ISignalView view, ITriggerLoggerChannelModel model)
			: base(view, model) {
		}

		/// <summary>
		/// Neither override calls the base, so selecting or deselecting a plot area runs none of
		/// the square-signal handling.
		/// </summary>
		public override void AreaSelected(DataPoint<double> p1, DataPoint<double> p2) {
		}

		public override void AreaDeselected(DataPoint<double> p1, DataPoint<double> p2) {
		}
	}
}
