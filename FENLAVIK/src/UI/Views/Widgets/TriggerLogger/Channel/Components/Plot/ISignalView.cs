using FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel.Components.Plot;
using FENLAVIK.UI.Events;
using FENLAVIK.UI.Model;
using FENLAVIK.UI.Model.Logging.TriggerLogger.Data;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel.Components.Plot {
    /// <summary>
    /// Plot for a single trigger logger channel. Its Controller is settable for the same two-way
    /// pairing as the channel view.
    /// </summary>
    public interface ISignalView {
        // access controller
        ISignalController Controller { get; set; }

        event KeyEventHandler KeyUp;
        event KeyEventHandler KeyDown;
        event KeyPressEventHandler KeyPress;
        event MouseEventHandler MouseClick;
        event RangeChangedHandler RangeChanged;

        // Before being disposed, this event indicates the imminence to delete the control
        event EventHandler Disposed;

        // used to inform area marker has been selected
        event EventHandler<Tuple<DataPoint<double>, DataPoint<double>>> AreaSelected;

        // used to inform area marker has been deselected
        event EventHandler<Tuple<DataPoint<double>, DataPoint<double>>> AreaDeselected;

        /// <summary>
        /// Zoom and range for the plot are driven through these two axes.
        /// </summary>
        IAxis AxisX { get; }
        IAxis AxisY { get; }

        void BindPoints(IList<TriggerLoggerPoint> points);

        /// <summary>
        /// Distplays information on the situated in top left corner
        /// </summary>
        /// <param name="text"></param>
        void SetInformation(string text);

        /// <summary>
        /// Sets the selected area using the provided points
        /// </summary>
        /// <param name="p1">point one of the selet are</param>
        /// <param name="p2">point two of the selected area</param>
        void SetSelectedArea(DataPoint<double> p1, DataPoint<double> p2);
        /// <summary>
        /// Clears the area set by SetSelectedArea. The area is given in axis space as a pair of
        /// DataPoints, the same form used by AreaSelected and AreaDeselected.
        /// </summary>
        void ClearSelectedArea();

        /// <summary>
        /// Refresh graph chart
        /// </summary>
        /// <param name="updateData"></param>
        void InvalidateView(bool updateData = true);

        /// <summary>
        /// Tranforms screen space coordinates to axis space coordinates
        /// </summary>
        /// <param name="x">Screen space x</param>
        /// <param name="y">Screen space y</param>
        /// <returns></returns>
        DataPoint<double> InverseTransform(double x, double y);

        /// <summary>
        /// Tranforms axis space coordinates to control space coordinates
        /// </summary>
        /// <param name="x">Axis space x</param>
        /// <param name="y">Axis space y</param>
        /// <returns></returns>
        DataPoint<double> Transform(double x, double y);
    }
}
