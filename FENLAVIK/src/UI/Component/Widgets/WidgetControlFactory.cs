/*
 * Turns each layout widget into its UI control by double dispatch: CreateWidget hands the widget
 * one shared visitor, and the widget's Accept calls the Visit overload for its own type. Each
 * Visit builds a control, a widget model over the application model, and a controller that joins
 * them. The factory keeps no reference to the controllers. ApplicationModel is fixed for the
 * factory's lifetime, while Settings is replaced on every CreateWidget call, so a call sees the
 * settings of the most recent call.
 */
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Component.Widgets.Driver;
using FENLAVIK.UI.Component.Widgets.Histograms;
using FENLAVIK.UI.Component.Widgets.MultiDro;
using FENLAVIK.UI.Component.Widgets.Table;
using FENLAVIK.UI.Component.Widgets.TriggerLogger;
using FENLAVIK.UI.Controllers.Autotune;
using FENLAVIK.UI.Controllers.Widgets.Driver;
using FENLAVIK.UI.Controllers.Widgets.Histograms;
using FENLAVIK.UI.Controllers.Widgets.MultiDro;
using FENLAVIK.UI.Controllers.Widgets.Table;
using FENLAVIK.UI.Controllers.Widgets.TriggerLogger;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Widgets;
using FENLAVIK.UI.Model.Widgets.Driver;
using FENLAVIK.UI.Model.Widgets.Histograms;
using FENLAVIK.UI.Model.Widgets.MultiDro;
using FENLAVIK.UI.Model.Widgets.Table;
using FENLAVIK.UI.Model.Widgets.TriggerLogger;
using FENLAVIK.Xml.Model.Layout.V2;
using FENLAVIK.Xml.Model.Layout.V2.General;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;

namespace FENLAVIK.UI.Component.Widgets {
    public class WidgetControlFactory {
        private WidgetControlCreator WidgetCreator { get; set; }

        public WidgetControlFactory(IApplicationModel applicationModel) {
            WidgetCreator = new WidgetControlCreator();
            WidgetCreator.ApplicationModel = applicationModel;
        }

        /// <summary>
        /// Settings must be stored before Accept runs, because the visitor reads them during the
        /// visit. Only the digital readout overload uses them.
        /// </summary>
        public BasicControl CreateWidget(Widget widget, ISettings settings) {
            WidgetCreator.Settings = settings;
            return widget.Accept(WidgetCreator);
        }

        /// <summary>
        /// One instance is reused for every widget, so its properties carry state between calls.
        /// </summary>
        private class WidgetControlCreator : IWidgetVisitor<BasicControl> {

            public IApplicationModel ApplicationModel { get; set; }
            public ISettings Settings { get; set; }

            public BasicControl Visit(DigitalReadoutWidget widget) {
                var multiDro = new MultiDigitalReadout();

                // The controller is built for its effect on the control and model; its reference
                // is dropped here.
                new MultiDroController(multiDro, new MultiDroWidgetModel(ApplicationModel, Settings), widget);

                return multiDro;
            }

            public BasicControl Visit(DriverWidget widget) {
                var driver = new DriverControl();

                new DriverController(driver, new DriverWidgetModel(ApplicationModel), widget);

                return driver;
            }

            /// <summary>
            /// The gauge control (CustomGauge) is WPF and is not built, so a gauge widget gets no
            /// control: the tab skips it and it stays in the layout.
            /// </summary>
            public BasicControl Visit(GaugeWidget widget) {
                return null;
            }

            public BasicControl Visit(HistogramWidget widget) {
                // Unlike the readout and driver controls, this control takes the application model
                // and widget in its constructor.
                var histogram = new V2Histogram(ApplicationModel, widget);

                var histogramController = new V2DROHistogramController(histogram, new V2HistogramWidgetModel(ApplicationModel));
                // The widget is also set on the controller's model, after the controller is
                // constructed.
                histogramController.Model.Widget = widget;

                return histogram;
            }

            public BasicControl Visit(Table1DWidget widget) {
                var table1d = new Table1dControl(ApplicationModel, widget);

                var table1dController = new Table1DController(table1d, new Table1DWidgetModel(ApplicationModel), widget);
                table1dController.Model.Widget = widget;

                return table1d;
            }

            public BasicControl Visit(Table2DWidget widget) {
                var table2d = new Table2dControl(ApplicationModel, widget);

                var table2dController = new Table2DController(table2d, new Table2DWidgetModel(ApplicationModel), widget);
                table2dController.Model.Widget = widget;

                // This has to follow the table controller, since it takes that controller model's
                // DataModel. It attaches autotune to the same table control.
                new AutotuneController(table2d, ApplicationModel.AutotuneModel, table2dController.Model.DataModel);
                return table2d;
            }

            public BasicControl Visit(TriggerLoggerWidget widget) {
                // The type is qualified with its namespace to separate it from the TriggerLogger
                // namespace.
                var triggerLogger = new TriggerLogger.TriggerLogger();

                new TriggerLoggerController(triggerLogger, new TriggerLoggerWidgetModel(ApplicationModel), widget);

                return triggerLogger;
            }
        }
    }
}
