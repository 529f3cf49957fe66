/*
 * Chooses a default widget size from the runtime type of a data model. For data links, the chosen
 * widget type also matters. Driver models take their minimum size from the driver control, tables
 * use one of two fixed table sizes, and data links use a readout or gauge size.
 */
using FENLAVIK.Models;
using FENLAVIK.UI.Component.Widgets.Driver;
using FENLAVIK.UI.Controllers;

using System;
using System.Drawing;

namespace FENLAVIK.ExtensionMethods.UI {
    public static class DataModelExtension {
        public static Size DefaultWidgetSize(this DataModel model, WidgetTypes widgetType) {
            switch (model) {
                case DriverModel driverModel:
                    return DriverControl.GetMinimumSize(driverModel);
                case TableModel table:
                    // Only a table with exactly one row gets the 1D size; any other row count,
                    // zero included, gets the 2D size.
                    if (table.Rows == 1)
                        return ViewController.DEFAULT_1D_TABLE_WIDGET_SIZE;
                    return ViewController.DEFAULT_2D_TABLE_WIDGET_SIZE;
                case DataLinkModel dataLink:
                    switch (widgetType) {
                        case WidgetTypes.DigitalReadOut:
                        case WidgetTypes.DigitalReadOutHistogram:
                        case WidgetTypes.MultiDigitalReadOut:
                            return ViewController.DEFAULT_DIGITAL_READ_WIDGET_SIZE;
                        case WidgetTypes.GaugeStyle1:
                            return ViewController.DEFAULT_GAUGE_WIDGET_SIZE;
                        default:
                            // Data links with any other widget type leave the switch and return
                            // Size.Empty, a zero size, rather than throwing.
                            break;
                    }
                    break;
                default:
                    // Any other DataModel subclass throws here, and so does a null model, because
                    // null matches none of the type patterns.
                    throw new ArgumentException("model is not a recognized DataModel", nameof(model));
            }
            return Size.Empty;
        }
    }
}
