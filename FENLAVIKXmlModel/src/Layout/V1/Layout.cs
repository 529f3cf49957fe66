/*
 * The version 1 layout model for XmlSerializer. A Layout holds tabs, and each tab holds widgets.
 * The element name picks the concrete widget class: Widget, MultiDroWidget or TriggerLoggerWidget.
 * Nearly every widget setting is kept as the raw string from the XML, so callers parse numbers
 * themselves. MultiDroWidget can be built from a plain widget: it copies every base field and
 * turns MasterDataId and Decimals into its first DataChannel.
 */
using FENLAVIK.ExtensionMethods.Generic;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V1
{
    [Serializable]
    [XmlRoot("Layout")]
    public class Layout
    {
        /// <summary>
        /// The tabs are repeated Tab elements directly under Layout, with no wrapper element.
        /// </summary>
        [XmlElement("Tab", Form = XmlSchemaForm.Unqualified)]
        public LayoutTab[] Tabs { get; set; }
    }

    [Serializable]
    [XmlRoot("LayoutTab")]
    public class LayoutTab
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("display")]
        public string Display { get; set; }

        /// <summary>
        /// The three attributes let one array hold mixed widget types. For example, a
        /// MultiDroWidget element deserializes as a MultiDroWidget, and writing it back emits that
        /// same element name.
        /// </summary>
        [XmlElement("Widget", Type = typeof(LayoutTabWidget))]
        [XmlElement("MultiDroWidget", Type = typeof(MultiDroWidget))]
        [XmlElement("TriggerLoggerViewerWidget", Type = typeof(TriggerLoggerViewerWidget))]
        public LayoutTabWidget[] Widgets { get; set; }

        /// <summary>
        /// Returns Name, so a tab shows its name wherever it is turned into a string, such as in a
        /// list control.
        /// </summary>
        override public string ToString() { return Name; }
    }

    /// <summary>
    /// The base widget. Position, size, limits and flags are all strings, so "10", "" and null are
    /// all accepted here, and any checking is left to the code that reads them.
    /// </summary>
    [Serializable]
    [XmlRoot("Widget")]
    public class LayoutTabWidget
    {
        [XmlAttribute("type")]
        public string Type { get; set; }

        #region Position
        [XmlElement("LocX", Form = XmlSchemaForm.Unqualified)]
        public string LocX { get; set; }

        [XmlElement("LocY", Form = XmlSchemaForm.Unqualified)]
        public string LocY { get; set; }
        #endregion

        #region Size
        [XmlElement("SizeX", Form = XmlSchemaForm.Unqualified)]
        public string SizeX { get; set; }

        [XmlElement("SizeY", Form = XmlSchemaForm.Unqualified)]
        public string SizeY { get; set; }
        #endregion

        [XmlElement("MasterDataId", Form = XmlSchemaForm.Unqualified)]
        public string MasterDataId { get; set; }

        [XmlElement("Decimals", Form = XmlSchemaForm.Unqualified)]
        public string Decimals { get; set; }

        #region Values
        [XmlElement("MinValue", Form = XmlSchemaForm.Unqualified)]
        public string MinValue { get; set; }

        [XmlElement("MaxValue", Form = XmlSchemaForm.Unqualified)]
        public string MaxValue { get; set; }
        #endregion

        [XmlElement("Divisions", Form = XmlSchemaForm.Unqualified)]
        public string Divisions { get; set; }

        #region Warnings
        [XmlElement("MinWarning", Form = XmlSchemaForm.Unqualified)]
        public string MinWarning { get; set; }

        [XmlElement("MaxWarning", Form = XmlSchemaForm.Unqualified)]
        public string MaxWarning { get; set; }
        #endregion

        [XmlArray("OptionalChannels", Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("Channel", Form = XmlSchemaForm.Unqualified)]
        public WidgetOptionalChannel[] OptionalChannels { get; set; }

        [XmlElement("TimeFrame", Form = XmlSchemaForm.Unqualified)]
        public string TimeFrame { get; set; }

        [XmlElement("Follow", Form = XmlSchemaForm.Unqualified)]
        public string Follow { get; set; }

        [XmlElement("View3D", Form = XmlSchemaForm.Unqualified)]
        public string View3D { get; set; }

        public LayoutTabWidget() { }
        /// <summary>
        /// This is a shallow copy. The OptionalChannels array is shared with the source widget, not
        /// duplicated.
        /// </summary>
        public LayoutTabWidget(LayoutTabWidget widget)
        {
            Decimals = widget.Decimals;
            Divisions = widget.Divisions;
            Follow = widget.Follow;
            LocX = widget.LocX;
            LocY = widget.LocY;
            MasterDataId = widget.MasterDataId;
            MaxValue = widget.MaxValue;
            MaxWarning = widget.MaxWarning;
            MinValue = widget.MinValue;
            MinWarning = widget.MinWarning;
            OptionalChannels = widget.OptionalChannels;
            SizeX = widget.SizeX;
            SizeY = widget.SizeY;
            TimeFrame = widget.TimeFrame;
            Type = widget.Type;
            View3D = widget.View3D;
        }
    }

    [Serializable]
    [XmlRoot("MultiDroWidget")]
    public class MultiDroWidget : LayoutTabWidget
    {
        public static readonly string TYPE_MDRO = "MDRO";

        [XmlElement("Alignment", Form = XmlSchemaForm.Unqualified)]
        public int Alignment { get; set; }

        [XmlArray("DataChannels", Form = XmlSchemaForm.Unqualified)]
        [XmlArrayItem("DataChannel", Form = XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<DataChannel> DataChannels { get; set; }

        /// <summary>
        /// The parameterless constructor sets Type, so a widget created or deserialized as this
        /// class carries the MDRO type string.
        /// </summary>
        public MultiDroWidget() : base() { Type = TYPE_MDRO; }
        /// <summary>
        /// base(widget) copies Type as well, so Type is set again afterwards. The source's
        /// MasterDataId and Decimals become the only DataChannel; for example "512" and "2" give
        /// DataId 512 and DecimalPlaces 2. A null, non-numeric or out-of-range string makes Parse
        /// throw, and then no widget is built. Alignment keeps its default of 0.
        /// </summary>
        public MultiDroWidget(LayoutTabWidget widget) : base(widget)
        {
            Type = TYPE_MDRO;
            DataChannels = new System.Collections.Generic.List<DataChannel>();
            DataChannels.Add(new DataChannel() { DataId = ushort.Parse(MasterDataId), DecimalPlaces = int.Parse(Decimals) });
        }
    }

    [Serializable]
    [XmlRoot("TriggerLoggerViewerWidget")]
    public class TriggerLoggerViewerWidget : LayoutTabWidget
    {
        public static readonly string TYPE_TLV = "TLV";

        /// <summary>
        /// Only Type differs from the base widget; this class adds no fields.
        /// </summary>
        public TriggerLoggerViewerWidget() : base() { Type = TYPE_TLV; }
    }

    [Serializable]
    [XmlRoot("Channel")]
    public class WidgetOptionalChannel
    {
        [XmlElement("DataId", Form = XmlSchemaForm.Unqualified)]
        public string DataId { get; set; }

        [XmlElement("Index", Form = XmlSchemaForm.Unqualified)]
        public string Index { get; set; }

        public WidgetOptionalChannel() { }
        public WidgetOptionalChannel(string dataId, string index)
        {
            DataId = dataId;
            Index = index;
        }
        /// <summary>
        /// Lets callers write var (dataId, index) = channel to unpack both strings.
        /// </summary>
        public void Deconstruct(out string dataId, out string index)
        {
            dataId = DataId;
            index = Index;
        }
    }
}
