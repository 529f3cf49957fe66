/*
 * Signal views are registered with AddView and unregistered with RemoveView.
 */
using FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel.Components.Plot;

namespace FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel.Components.Plot
{
	public interface ISignalSynchronizationController
	{
		void AddView(ISignalView view);

		void RemoveView(ISignalView view);
	}
}
