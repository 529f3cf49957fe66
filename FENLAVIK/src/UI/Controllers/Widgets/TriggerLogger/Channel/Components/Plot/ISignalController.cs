/*
 * Controller for one trigger-logger signal plot. It holds a settable view and channel model, and
 * it reacts to area selection, area deselection and zoom ranges given as a minimum and maximum.
 */
using FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel.Components.Plot;
using FENLAVIK.UI.Model.Logging.TriggerLogger.Channel;

namespace FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel.Components.Plot
{
	using FENLAVIK.UI.Model;

	public interface ISignalController
	{
		ISignalView View { get; set; }

		ITriggerLoggerChannelModel Model { get; set; }

		void AreaSelected(DataPoint<double> p1, DataPoint<double> p2);

		void AreaDeselected(DataPoint<double> p1, DataPoint<double> p2);

		void SetZoom(double min, double max);

		void Zoom(double min, double max);
	}
}
