/*
 * Names each widget kind, from one- and two-dimensional views through labels, gauges and read-outs
 * to the trigger logger viewer.
 */
using FENLAVIK.Log;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.UI.Component.Widgets.MultiDro;
using FENLAVIK.UI.Component.Widgets.TriggerLogger;
using FENLAVIK.UI.Forms.DataView.DigitalReadOut;
using FENLAVIK.UI.Forms.DataView.DigitalReadOutHistogram;
using FENLAVIK.UI.Forms.DataView.DriverView;
using FENLAVIK.UI.Forms.DataView.Gauge;
using FENLAVIK.UI.Forms.DataView.GaugeStyle1;
using FENLAVIK.UI.Forms.DataView.GaugeStyle1.View;
using FENLAVIK.UI.Forms.DataView.Label;
using FENLAVIK.UI.Forms.OneDView;
using FENLAVIK.UI.Forms.TwoDView;

namespace FENLAVIK.UI.Controllers
{
    /// <summary>
    /// Members take values from 0 in declaration order, so inserting one renumbers every member
    /// after it.
    /// </summary>
    public enum WidgetTypes
    {
        OneDView,
        TwoDView,
        Label,
        DigitalReadOut,
        AngularGauge,
        WarningLED,
        DriverView,
        GaugeStyle1,
        DigitalReadOutHistogram,
        MultiDigitalReadOut,
        TriggerLoggerViewer
    }
}
