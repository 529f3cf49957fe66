/*
 * Plot view contract for one signal. It raises key, mouse, range, dispose and area-selection
 * events, exposes X and Y axes, binds TriggerLoggerPoint data, and can show information text or
 * draw and clear a selected area. Transform and InverseTransform map between coordinate spaces,
 * and InvalidateView redraws, refreshing data unless told not to.
 */
using FENLAVIK.UI.Events;
using FENLAVIK.UI.Model;
using FENLAVIK.UI.Model.TriggerLogger;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.Plot
{

    public interface ISignalView
    {
        ISignalPresenter Presenter { get; set; }

        event KeyEventHandler KeyUp;
        event KeyEventHandler KeyDown;
        event KeyPressEventHandler KeyPress;
        event MouseEventHandler MouseClick;
        event RangeChangedHandler RangeChanged;
        event EventHandler Disposed;

        event EventHandler<Tuple<DataPoint<double>, DataPoint<double>>> AreaSelected;
        event EventHandler<Tuple<DataPoint<double>, DataPoint<double>>> AreaDeselected;

        IAxis AxisX { get; }
        IAxis AxisY { get; }

        void BindPoints(IList<TriggerLoggerPoint> points);
        void SetInformation(string text);

        void SetSelectedArea(DataPoint<double> p1, DataPoint<double> p2);
        void ClearSelectedArea();

        void InvalidateView(bool updateData = true);

        DataPoint<double> InverseTransform(double x, double y);
        DataPoint<double> Transform(double x, double y);
    }
}
