/*
 * Presenter for one signal plot. It links an ISignalView to a channel model and receives the
 * view's area selection, deselection and zoom requests.
 */
using FENLAVIK.UI.Model;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.Plot
{
    public interface ISignalPresenter
    {
        ISignalView View { get; set; }
        ITriggerLoggerChannelModel Model { get; set; }

        void AreaSelected(DataPoint<double> p1, DataPoint<double> p2);
        void AreaDeselected(DataPoint<double> p1, DataPoint<double> p2);
        void SetZoom(double min, double max);
        void Zoom(double min, double max);
    }
}
