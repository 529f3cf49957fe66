using FENLAVIK.Models;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.UI.Component.Widgets.Histograms;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace FENLAVIK.UI.Controllers
{
    public static class DataModelWidgetTypesExtension
    {
        /// <summary>
        /// Widget a model opens with on double-click: drivers get the driver view, tables with one
        /// row a 1D view, other tables a 2D view, data links a multi-DRO.
        /// </summary>
        public static WidgetTypes DefaultWidgetType(this DataModel model)
        {
            switch (model)
            {
                case DriverModel _:
                    return WidgetTypes.DriverView;
                case TableModel table:
                    return table.Rows == 1 ? WidgetTypes.OneDView : WidgetTypes.TwoDView;
                case DataLinkModel _:
                    return WidgetTypes.MultiDigitalReadOut;
                default:
                    // Any other DataModel subtype throws, so adding a subtype needs a case here.
                    throw new ArgumentException("model is not a recognized DataModel", nameof(model));
            }
        }
    }
    /// <summary>
    /// Describes an optionally additional channel for a histogram
    /// </summary>
    public class OptionalChannel
    {
        public ushort DataId { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// Parses saved strings; throws FormatException on non-numbers and OverflowException when
        /// the id is outside 0..65535.
        /// </summary>
        public OptionalChannel(string dataId, string index)
        {
            DataId = UInt16.Parse(dataId);
            Index = Int32.Parse(index);
        }

        public OptionalChannel(UInt16 dataId, Int32 index)
        {
            DataId = dataId;
            Index = index;
        }

        /// <summary>
        /// Turns the values back into strings for saving, matching the string constructor.
        /// </summary>
        public void Deconstruct(out string dataId, out string index)
        {
            dataId = DataId.ToString();
            index = Index.ToString();
        }
    }

    /// <summary>
    /// Struct for initializing a widget with all of its settings intact
    /// </summary>
    public class WidgetStruct
    {
        /// <summary>
        /// Gets or sets the type of widget represented
        /// </summary>
        public WidgetTypes MyType { get; set; }

        /// <summary>
        /// Gets or sets the widget this struct describes
        /// </summary>
        public IWidget Widget { get; set; }

        /// <summary>
        /// Gets or sets the width of the component
        /// </summary>
        public int SizeX { get; set; }

        /// <summary>
        /// Gets or sets the height of the component
        /// </summary>
        public int SizeY { get; set; }

        /// <summary>
        /// Gets the size of the component
        /// </summary>
        public Size Size
        {
            // The private setter would call itself endlessly; only the getter is usable, built
            // from SizeX and SizeY.
            private set => Size = value;
            get => new Size(SizeX, SizeY);
        }

        /// <summary>
        /// Gets or sets the X location component
        /// </summary>
        public int LocX { get; set; }

        /// <summary>
        /// Gets or sets the Y location of the component
        /// </summary>
        public int LocY { get; set; }

        /// <summary>
        /// Gets the X/Y location of the component
        /// </summary>
        public Point Location
        {
            // The private setter would call itself endlessly; only the getter is usable, built
            // from LocX and LocY.
            private set => Location = value;
            get => new Point(LocX, LocY);
        }

        /// <summary>
        /// Gets or sets the data source of this widget
        /// </summary>
        public UInt16 MyDataSourceID { get; set; }

        /// <summary>
        /// Gets or sets the sub data source of this widget
        /// </summary>
        public UInt16 SubDataSourceID { get; set; }

        /// <summary>
        /// Gets or sets the number of decimal places to display 
        /// </summary>
        // Used in digital readout
        public int DecimalPlaces { get; set; }

        /// <summary>
        /// Gets or sets the minimum value to display
        /// </summary>
        // Used in gauges, max and min values here are also shared with histogram
        public float MinValue { get; set; }

        /// <summary>
        /// Gets or sets the maximum value to display
        /// </summary>
        // Used in gauges
        public float MaxValue { get; set; }

        /// <summary>
        /// Gets or sets the amount of divisions in a gauge
        /// </summary>
        public int Divisions { get; set; }

        /// <summary>
        /// Gets or sets the value at which to start warning that values are getting too low
        /// </summary>
        public float MinWarning { get; set; }

        /// <summary>
        /// Gets or sets the value at which to start warning that values are getting too high
        /// </summary>
        public float MaxWarning { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the widget is currently following or not
        /// </summary>
        public bool Follow { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the chart is currently in 3D mode
        /// </summary>
        public bool View3D { get; set; }

        /// <summary>
        /// Gets or sets the time frame if it is a histogram
        /// </summary>
        public TimeFrame TimeFrame { get; set; }

        /// <summary>
        /// Gets or sets the optional datalink information
        /// </summary>
        public OptionalChannel[] OptionalChannels { get; set; }

        public List<DataChannel> DataChannels { get; set; }
        public int Alignment { get; set; }
        public bool IsAvailable { get; set; }

        public WidgetStruct():base()
        {
            // Widgets count as available until shown otherwise.
            IsAvailable = true;
        }

        /// <summary>
        /// Multi-DROs check only their channel list and histograms their main source plus optional
        /// channels; other widgets match only MyDataSourceID. A null list yields false.
        /// </summary>
        public bool IsForDataId(ushort dataId)
        {
            var result = false;
            if (MyType == WidgetTypes.MultiDigitalReadOut)
            {
                if (DataChannels == null)
                {
                    return false;
                }

                foreach (var channel in DataChannels)
                {
                    if (channel.DataId != dataId)
                    {
                        continue;
                    }
                    result = true;
                    break;
                }
            }
            else if (MyType == WidgetTypes.DigitalReadOutHistogram)
            {
                if (MyDataSourceID == dataId)
                {
                    result = true;
                }
                else
                {
                    if (OptionalChannels == null)
                    {
                        return false;
                    }

                    foreach (var channel in OptionalChannels)
                    {
                        if (channel.DataId != dataId)
                        {
                            continue;
                        }
                        result = true;
                        break;
                    }
                }
            }
            else
            {
                if (MyDataSourceID == dataId)
                {
                    result = true;
                }
            }
            return result;
        }
    }
}
