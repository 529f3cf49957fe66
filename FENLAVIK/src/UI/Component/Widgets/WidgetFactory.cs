/*
 * Builds a concrete widget from a saved WidgetStruct by switching on its type. It takes data
 * links, table models and driver models from the DeviceDataModel given at construction, looked up
 * by MyDataSourceID. The trigger logger viewer takes its presenter from the application model
 * instead. Every widget then gets its saved position and size, a 50×50 minimum, and the grid-snap
 * settings from application settings.
 */
using FENLAVIK.Models;
using FENLAVIK.UI.Component.Widgets.Gauges;
using FENLAVIK.UI.Component.Widgets.Histograms;
using FENLAVIK.UI.Component.Widgets.TriggerLogger;
using System;
using System.Drawing;

namespace FENLAVIK.UI.Component.Widgets
{
    using Controllers;
    using MultiDro;
    using Driver;
    using Table;

    public class WidgetFactory
    {
        private DeviceDataModel DeviceDataModel { get; set; }

        public WidgetFactory(DeviceDataModel deviceDataModel)
        {
            this.DeviceDataModel = deviceDataModel;
        }

        /// <summary>
        /// A type that matches no case leaves widget null, so the first property assignment after
        /// the switch throws NullReferenceException.
        /// </summary>
        public IWidget CreateWidget(WidgetStruct widgetStruct)
        {
            Widget widget = null;
            switch (widgetStruct.MyType)
            {
                case WidgetTypes.DigitalReadOutHistogram:

                    widget = new DigitalReadoutHistogram(DeviceDataModel.GetDataLink(widgetStruct.MyDataSourceID), widgetStruct.TimeFrame, widgetStruct.DecimalPlaces);

                    // Each optional channel is added to the histogram by its data id and index, in
                    // the order stored.
                    if (widgetStruct.OptionalChannels != null)
                        foreach (var optionalChannel in widgetStruct.OptionalChannels)
                        {
                            ((DigitalReadoutHistogram)widget).AddOptionalLinkDataModel(optionalChannel.DataId, optionalChannel.Index);
                        }
                    break;

                case WidgetTypes.GaugeStyle1:

                    widget = new CustomGauge(DeviceDataModel.GetDataLink(widgetStruct.MyDataSourceID), widgetStruct.DecimalPlaces)
                    {
                        MinValue = widgetStruct.MinValue,
                        MaxValue = widgetStruct.MaxValue,
                        Divisions = widgetStruct.Divisions,
                        MinWarning = widgetStruct.MinWarning,
                        MaxWarning = widgetStruct.MaxWarning,
                    }; ;

                    break;

                case WidgetTypes.MultiDigitalReadOut:
                    var multiDro = new MultiDigitalReadout((Alignment)widgetStruct.Alignment);

                    // Channels not available in the ECU are skipped, so the readout can end up
                    // with fewer entries than were saved.
                    if (widgetStruct.DataChannels != null)
                        foreach (var channel in widgetStruct.DataChannels)
                        {
                            if (channel.AvailableInECU)
                            {
                                multiDro.AddDigitalReadout(channel);
                            }
                        }
                    widget = multiDro;
                    break;

                case WidgetTypes.TwoDView:
                    widget = new Table2dControl(DeviceDataModel.GetTableModel(widgetStruct.MyDataSourceID))
                    {
                        Follow = widgetStruct.Follow,
                        View3D = widgetStruct.View3D
                    };
                    break;

                case WidgetTypes.OneDView:
                    widget = new Table1dControl(DeviceDataModel.GetTableModel(widgetStruct.MyDataSourceID));
                    break;

                case WidgetTypes.DriverView:
                    widget = new DriverControl(DeviceDataModel.GetDriverModel(widgetStruct.MyDataSourceID));
                    break;

                case WidgetTypes.TriggerLoggerViewer:
                    // The viewer is bound to the application model's shared
                    // TriggerLoggerPresenter, not to a data source from the struct.
                    widget = new TriggerLogger.TriggerLogger()
                    {
                        TriggerLoggerPresenter = FENLAVIK.Controllers.ApplicationModel.GetInst().TriggerLoggerPresenter
                    };

                    break;
            }

            // Layout is applied before snapping is turned on, so a saved position or size that is
            // off the grid stays as it is until the next drag or resize.
            widget.Location = new Point(widgetStruct.LocX, widgetStruct.LocY);
            widget.Size = new Size(widgetStruct.SizeX, widgetStruct.SizeY);
            widget.MinimumSize = new Size(50, 50);
            widget.LocationGridSnap = Properties.Settings.Default.LocationGridSnap;
            widget.ResizeGridSnap = Properties.Settings.Default.ResizeGridSnap;
            widget.GridSize = Properties.Settings.Default.GridSize;
            return widget;
        }
    }
}
