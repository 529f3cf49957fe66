using FENLAVIK.Events;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.Util.Events;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;

using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component
{
    /// <summary>
    /// Class that create various widgets
    /// </summary>
    public class WidgetCreator : Models.Data.IDataModelVisitor<Xml.Model.Layout.V2.Widgets.Widget>
    {
        /// <summary>
        /// Represent default driver widget size
        /// </summary>
        public static readonly Size DefaultDriverWidgetSize = new Size(400, 400);


        /// <summary>
        /// Represent default gauge widget size
        /// </summary>
        public static readonly Size DefaultGaugeWidgetSize = new Size(250, 250);


        /// <summary>
        /// Represent default widget digital readout widget size
        /// </summary>
        public static readonly Size DefaultDigitalReadoutWidgetSize = new Size(181, 70);

        /// <summary>
        /// Represent default histogram widget size
        /// </summary>
        public static readonly Size DefaultHistogramWidgetSize = new Size(250, 200);

        /// <summary>
        /// Represent default 1D table widget size size
        /// </summary>
        public static readonly Size Default1DTableWidgetSize = new Size(633, 412);

        /// <summary>
        /// Represent default 2D table widget size size
        /// </summary>
        public static readonly Size Default2DTableWidgetSize = new Size(800, 437);

        /// <summary>
        /// Visit method for data link model
        /// </summary>
        /// <param name="dataLinkModel">data link model</param>
        /// <returns>widget</returns>
        public Widget Visit(DataLinkModel dataLinkModel)
        {
            // Default readout for a data link: one link shown with two decimal places, sized to
            // DefaultDigitalReadoutWidgetSize; Create with WidgetType.Text builds the same widget.
            var widget = new DigitalReadoutWidget();

            // The link holds only the model Id, so the widget refers to the data item rather than
            // holding its values.
            widget.DataLinks.Add(new DataLink()
            { Id = dataLinkModel.Id, DecimalPlaces = 2 });

            widget.Width = DefaultDigitalReadoutWidgetSize.Width;
            widget.Height = DefaultDigitalReadoutWidgetSize.Height;


			// Emit
			EventEmitter.Global.Emit(ApplicationGlobal.AddWidget, this, widget);

			// The widget is announced through EventEmitter.Global before it is returned, so
			// listeners see it before the caller does.
			return widget;
        }

        /// <summary>
        /// Visit method for table model
        /// </summary>
        /// <param name="tableModel">model of table</param>
        /// <returns>widget</returns>
        public Widget Visit(TableModel tableModel)
        {
            Widget widget = null;

            // Only a table with exactly one row becomes a 1D table; any other row count, zero
            // included, gets a 2D table.
            if (tableModel.Rows == 1)
            {
                // Creates 1d
                widget = new Table1DWidget()
                {
                    Table = new Table() { Id = tableModel.Id },
                    Width = Default1DTableWidgetSize.Width,
                    Height = Default1DTableWidgetSize.Height
                };
            }
            else
            {
                // Creates 2d
                widget = new Table2DWidget()
                {
                    Table = new Table() { Id = tableModel.Id },
                    Width = Default2DTableWidgetSize.Width,
                    Height = Default2DTableWidgetSize.Height
                };
            }

			// Emit
			EventEmitter.Global.Emit(ApplicationGlobal.AddWidget, this, widget);

			return widget;
        }

        /// <summary>
        /// Visit method for driver model
        /// </summary>
        /// <param name="driverModel">driver model</param>
        /// <returns>widget</returns>
        public Widget Visit(DriverModel driverModel)
        {
            // A driver panel refers to its driver by Id alone and uses the fixed 400 by 400
            // default size.
            var widget = new DriverWidget
            {
                Driver = new Driver() { Id = driverModel.Id },
                Width = DefaultDriverWidgetSize.Width,
                Height = DefaultDriverWidgetSize.Height
            };

			// Emit
			EventEmitter.Global.Emit(ApplicationGlobal.AddWidget, this, widget);

			return widget;
        }

        /// <summary>
        /// Create default widget to default location
        /// </summary>
        /// <param name="model">model</param>
        /// <returns>created widget</returns>
        public Widget CreateDefault(DataModel model)
        {
            // Double dispatch: the model's Accept picks the matching Visit overload, so the widget
            // kind follows the model's type.
            return model.Accept(this);
        }


        /// <summary>
        /// Create specific widget with specific data link
        /// </summary>
        /// <param name="dataLinkModel">data model</param>
        /// <param name="widgetType">type of widget to create</param>
        /// <returns>created widget</returns>
        public Widget Create(DataLinkModel dataLinkModel, WidgetType widgetType)
        {
            Widget widget = null;

            // Any widget type not handled here leaves widget null; nothing is emitted and the
            // caller gets null.
            switch (widgetType)
            {
                case WidgetType.DigitalReadout: // Digital readout
                    widget = new DigitalReadoutWidget();
                    DigitalReadoutWidget dWidget = (DigitalReadoutWidget)widget;

                    dWidget.DataLinks.Add(new DataLink() { Id = dataLinkModel.Id, DecimalPlaces = 2 });

                    dWidget.Width = DefaultDigitalReadoutWidgetSize.Width;
                    dWidget.Height = DefaultDigitalReadoutWidgetSize.Height;
                    break;
                case WidgetType.Histogram: // Histogram
                    widget = new HistogramWidget();
                    HistogramWidget hWidget = (HistogramWidget)widget;

                    hWidget.DataLinks.Add(new DataLink() { Id = dataLinkModel.Id, DecimalPlaces = 2 });

                    hWidget.Width = DefaultHistogramWidgetSize.Width;
                    hWidget.Height = DefaultHistogramWidgetSize.Height;
                    break;
                case WidgetType.Gauge: // Gauge
                    widget = new GaugeWidget();
                    GaugeWidget gWidget = (GaugeWidget)widget;

                    // A gauge has a single DataLink property, unlike the readout and histogram,
                    // which add to a DataLinks list.
                    gWidget.DataLink = new DataLink() { Id = dataLinkModel.Id, DecimalPlaces = 2 };

                    gWidget.Width = DefaultGaugeWidgetSize.Width;
                    gWidget.Height = DefaultGaugeWidgetSize.Height;
                    break;
                default:
                    break;
            }

            // The AddWidget event is raised only when a widget was created.
            if (widget != null)
            {
                // Emit
                EventEmitter.Global.Emit(ApplicationGlobal.AddWidget, this, widget);
            }

            return widget;

        }
    }
}
