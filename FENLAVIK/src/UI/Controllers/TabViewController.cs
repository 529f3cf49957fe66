/*
 * Keeps the widget layout of one tab. It reads widget records from an XML layout tab, creates and
 * hosts their controls on the main form, and writes the layout back to the XML file.
 * LoadTabFromXML turns each tab entry into a record through AddNewWidget, which decides whether
 * the record is available and appends it to Widgets. DisplayWidgets creates controls for the
 * available records. CloseWidgets reads the live positions and settings back into the records,
 * removes and disposes the controls, and then calls SaveTabToXML. The Widgets list, XMLFilePath
 * and DisplayName are the state that every step reads or changes.
 */
using FENLAVIK.Lib;
using FENLAVIK.Lib.XmlLayout;
using FENLAVIK.Log;
using FENLAVIK.Models;
using FENLAVIK.Models.CharacterizationPartsModel;
using FENLAVIK.Models.Events;
using FENLAVIK.UI.Component.Dialogs;
using FENLAVIK.UI.Component.LayoutPanel;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.UI.Component.Widgets.Gauges;
using FENLAVIK.UI.Component.Widgets.Histograms;
using FENLAVIK.UI.Component.Widgets.Labels;
using FENLAVIK.UI.Component.Widgets.MultiDro;
using FENLAVIK.UI.Component.Widgets.Table;
using FENLAVIK.UI.Component.Widgets.TriggerLogger;
using FENLAVIK.Util;
using FENLAVIK.Util.BuilderDirector;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Controllers
{
    /// <summary>
    /// Class that handles the user view
    /// </summary>
    public class TabViewController
    {
        private static ILogger Logger = LogRepository.Instance["Core"];
        public string DisplayName { get; set; }
        public string XMLFilePath { get; set; }
        public LayoutTab TabObject { get; set; }

        private MainForm MainForm { get; set; }
        private DeviceDataModel DataManager { get; set; }
        private WidgetFactory WidgetFactory { get; set; }

        /// <summary>
        /// Maps each widget type to the short code stored in a layout entry's Type field; saving
        /// looks codes up by type and loading matches entries against them, so every type saved or
        /// iterated during loading needs an entry here or the dictionary lookup throws.
        /// </summary>
        private Dictionary<WidgetTypes, string> WidgetTypeXMLReference = new Dictionary<WidgetTypes, string>() { { WidgetTypes.OneDView, "ODV" }, { WidgetTypes.TwoDView, "TDV" }, { WidgetTypes.Label, "LBL" }, { WidgetTypes.DigitalReadOut, "DRO" }, { WidgetTypes.AngularGauge, "ANG" }, { WidgetTypes.WarningLED, "WNL" }, { WidgetTypes.DriverView, "DRV" }, { WidgetTypes.GaugeStyle1, "GS1" }, { WidgetTypes.DigitalReadOutHistogram, "DROH" }, { WidgetTypes.MultiDigitalReadOut, "MDRO" }, { WidgetTypes.TriggerLoggerViewer, "TLV" } };

        /// <summary>
        /// Holds every widget record of the tab, including unavailable ones; unavailable records
        /// never get a control but are still written by SaveTabToXML.
        /// </summary>
        public List<WidgetStruct> Widgets = new List<WidgetStruct>();
        private ConcurrentQueue<DataModelChangedEventArgs> events = new ConcurrentQueue<DataModelChangedEventArgs>();

        public delegate void RefreshWidgetsDelegate(ConcurrentQueue<DataModelChangedEventArgs> events);

        /// <summary>
        /// Initializes the View Controller class
        /// </summary>
        /// <param name="mainForm">Main form hosting the widgets</param>
        /// <param name="dataManager">Data Manager class used to query data</param>
        /// <param name="xmlFilePath">XML Path if exists</param>
        public TabViewController(MainForm mainForm, DeviceDataModel dataManager, string xmlFilePath)
        {
            MainForm = mainForm;
            DataManager = dataManager;

            XMLFilePath = xmlFilePath;
            // The factory gets the same data model so the widgets it creates can query device
            // data.
            WidgetFactory = new WidgetFactory(dataManager);
        }

        /// <summary>
        /// Starts from an empty LayoutTab named after the tab; with the default empty path,
        /// File.Exists returns false and nothing is loaded.
        /// </summary>
        public TabViewController(MainForm mainForm, DeviceDataModel dataManager, string tabName, string xmlFilePath = "") : this(mainForm, dataManager, xmlFilePath)
        {
            DisplayName = tabName;

            TabObject = new LayoutTab()
            {
                Name = tabName,
                Widget = new LayoutTabWidget[] { }
            };

            Logger.LogInfo("{0}:{1}:TAB[{2}]] loaded from [{3}]", LogTitle.TabViewController, nameof(TabViewController), DisplayName, XMLFilePath);

            if (System.IO.File.Exists(XMLFilePath))
            {
                LoadTabFromXML();
            }
        }

        /// <summary>
        /// Uses an already parsed LayoutTab; LoadTabFromXML reads the widgets from this object, and
        /// the file only has to exist for that load to run.
        /// </summary>
        public TabViewController(MainForm mainForm, DeviceDataModel dataManager, LayoutTab tabObject, string xmlFilePath) : this(mainForm, dataManager, xmlFilePath)
        {
            TabObject = tabObject;
            DisplayName = tabObject.Name;

            Logger.LogInfo("{0}:{1}:TAB[{2}]] object loaded from [{3}]", LogTitle.TabViewController, nameof(TabViewController), DisplayName, XMLFilePath);

            if (System.IO.File.Exists(XMLFilePath))
            {
                LoadTabFromXML();
            }
        }

        public void CloseWidgets()
        {
            Logger.LogInfo("{0}:{1}:TAB[" + DisplayName + "] is being closed.", LogTitle.ViewController, nameof(CloseWidgets));
            // Starts at int.MaxValue so the first available widget always sets both minimums; if
            // no widget is available, the value is never used.
            System.Drawing.Point topLimit = new System.Drawing.Point(int.MaxValue, int.MaxValue);

            // First pass finds the top-left corner shared by all available widgets, with X and Y
            // taken separately.
            foreach (var widgetStruct in Widgets)
            {
                if (widgetStruct.IsAvailable == false)
                {
                    continue;
                }

                if (widgetStruct.Widget.Location.X < topLimit.X)
                {
                    topLimit.X = widgetStruct.Widget.Location.X;
                }

                if (widgetStruct.Widget.Location.Y < topLimit.Y)
                {
                    topLimit.Y = widgetStruct.Widget.Location.Y;
                }
            }

            // Second pass stores each position relative to that corner, so the saved layout begins
            // at the origin; widgets at (120,80) and (300,50) give a corner of (120,50) and are
            // saved at (0,30) and (180,0).
            foreach (var widgetStruct in Widgets)
            {
                if (widgetStruct.IsAvailable == false)
                {
                    continue;
                }

                widgetStruct.LocX = widgetStruct.Widget.Location.X - topLimit.X;
                widgetStruct.LocY = widgetStruct.Widget.Location.Y - topLimit.Y;
                widgetStruct.SizeX = widgetStruct.Widget.Size.Width;
                widgetStruct.SizeY = widgetStruct.Widget.Size.Height;

                // Type-specific settings are copied from the live control so that changes made in
                // the widget reach the XML; the casts rely on MyType matching the control the
                // factory created.
                if (widgetStruct.MyType == WidgetTypes.TwoDView)
                {
                    widgetStruct.Follow = ((Table2dControl)widgetStruct.Widget).Follow;
                    widgetStruct.View3D = ((Table2dControl)widgetStruct.Widget).View3D;
                }
                else if (widgetStruct.MyType == WidgetTypes.GaugeStyle1)
                {
                    widgetStruct.MinValue = (float)((CustomGauge)widgetStruct.Widget).MinValue;
                    widgetStruct.MaxValue = (float)((CustomGauge)widgetStruct.Widget).MaxValue;
                    widgetStruct.Divisions = ((CustomGauge)widgetStruct.Widget).Divisions;
                    widgetStruct.MinWarning = (float)((CustomGauge)widgetStruct.Widget).MinWarning;
                    widgetStruct.MaxWarning = (float)((CustomGauge)widgetStruct.Widget).MaxWarning;
                }
                else if (widgetStruct.MyType == WidgetTypes.DigitalReadOutHistogram)
                {
                    var dro = (DigitalReadoutHistogram)widgetStruct.Widget;

                    widgetStruct.OptionalChannels = dro.GetOptionalChannelsIds();
                    widgetStruct.TimeFrame = dro.TimeFrame;
                }
                else if (widgetStruct.MyType == WidgetTypes.MultiDigitalReadOut)
                {
                    widgetStruct.DataChannels = ((MultiDigitalReadout)widgetStruct.Widget).DataChannels;
                    widgetStruct.Alignment = (int)((MultiDigitalReadout)widgetStruct.Widget).Alignment;
                }

                // Save runs while the control still exists; the third pass disposes it, so this
                // capture must come first.
                widgetStruct.Widget.Save();
            }

            // Third pass detaches and disposes the controls and clears the reference, so a later
            // DisplayWidgets call recreates them from the stored records.
            foreach (var widgetStruct in Widgets)
            {
                if (widgetStruct.IsAvailable == false)
                {
                    continue;
                }

                MainForm.RemoveWidget(widgetStruct.Widget.GetControl());
                widgetStruct.Widget.Dispose();

                widgetStruct.Widget = null;
            }

            // Saving comes last so the XML gets the positions and settings captured above.
            SaveTabToXML();
        }

        /// <summary>
        /// Returns the records whose IsForDataId accepts the given id. The HashSet drops records
        /// that are equal under WidgetStruct's equality, and the list order is not guaranteed to
        /// follow Widgets.
        /// </summary>
        public List<WidgetStruct> getWidgets(UInt16 id)
        {
            HashSet<WidgetStruct> WidgetsWithId = new HashSet<WidgetStruct>();

            foreach (var w in Widgets)
            {
                if (w.IsForDataId(id))
                {
                    WidgetsWithId.Add(w);
                }
            }

            return WidgetsWithId.ToList();
        }

        /// <summary>
        /// Creates and shows a control at once and hooks its close request. The record is not added
        /// to Widgets here, so the caller has to add it through AddNewWidget for it to be closed
        /// and saved with the tab.
        /// </summary>
        public IWidget LoadWidget(WidgetStruct widgetStruct)
        {
            var widget = WidgetFactory.CreateWidget(widgetStruct);
            widget.WidgetClosing += WidgetRequestClose;

            widgetStruct.Widget = widget;

            MainForm.AddWidget(widget.GetControl());
            widget.GetControl().BringToFront();

            return widget;
        }

        /// <summary>
        /// Handles a widget's close request by dropping every record that holds this control, so
        /// the widget is no longer saved with the layout.
        /// </summary>
        private void WidgetRequestClose(object sender, EventArgs e)
        {
            var widget = (IWidget)sender;

            // Walks backwards so that removing an entry does not shift the entries still to be
            // visited.
            for (int i = (Widgets.Count - 1); i >= 0; i--)
            {
                var widgetStruct = Widgets[i];

                if (widgetStruct.Widget == widget)
                {
                    Widgets.Remove(widgetStruct);
                    widgetStruct.Widget = null;
                }
            }

            // The control is only taken off the form here, not disposed.
            MainForm.RemoveWidget(widget.GetControl());
        }

        /// <summary>
        /// Creates controls only for available records whose widget is missing or already disposed,
        /// so repeated calls do not duplicate live widgets; all new controls are added to the form
        /// in one batch.
        /// </summary>
        public void DisplayWidgets()
        {
            var controls = new List<Control>();

            foreach (var widgetStruct in Widgets)
            {
                if (widgetStruct.IsAvailable == false)
                {
                    continue;
                }

                if (widgetStruct.Widget == null || widgetStruct.Widget.GetControl().IsDisposed == true)
                {
                    var widget = WidgetFactory.CreateWidget(widgetStruct);
                    widget.WidgetClosing += WidgetRequestClose;
                    widgetStruct.Widget = widget;

                    controls.Add(widget.GetControl());
                }
            }

            MainForm.AddWidgets(controls.ToArray());

            Logger.LogInfo("{0}:{1}:TAB[" + DisplayName + "] widgets have been drawn.", LogTitle.ViewController, nameof(DisplayWidgets));
        }

        /// <summary>
        /// Builds a record from the separate values, stores gauge limits only for GaugeStyle1 and
        /// the Follow and View3D flags only for TwoDView, then works out availability before
        /// appending the record.
        /// </summary>
        public WidgetStruct AddNewWidget(WidgetTypes type, int LocX, int LocY, int SizeX, int SizeY, UInt16 MyDataSourceID,
            int decimalPlaces, List<DataChannel> dataChannels, int alignment = 0,
            float minValue = 0f, float maxValue = 100f, int divisions = 10, float minWarning = 0f, float maxWarning = 100f,
            TimeFrame timeFrame = null, OptionalChannel[] optionalChannels = null, bool follow = false, bool view3D = false)
        {
            var widgetStruct = new WidgetStruct();
            widgetStruct.MyType = type;
            widgetStruct.LocX = LocX;
            widgetStruct.LocY = LocY;
            widgetStruct.SizeX = SizeX;
            widgetStruct.SizeY = SizeY;
            widgetStruct.MyDataSourceID = MyDataSourceID;
            widgetStruct.DecimalPlaces = decimalPlaces;
            widgetStruct.TimeFrame = timeFrame;
            widgetStruct.OptionalChannels = optionalChannels;
            widgetStruct.DataChannels = dataChannels;
            widgetStruct.Alignment = alignment;

            if (type == WidgetTypes.GaugeStyle1)
            {
                widgetStruct.MinValue = minValue;
                widgetStruct.MaxValue = maxValue;
                widgetStruct.Divisions = divisions;
                widgetStruct.MinWarning = minWarning;
                widgetStruct.MaxWarning = maxWarning;
            }
            else if (widgetStruct.MyType == WidgetTypes.TwoDView)
            {
                widgetStruct.Follow = follow;
                widgetStruct.View3D = view3D;
            }

            bool isWidgetAvailable = false;

            // A multi readout is available when at least one of its channels has AvailableInECU
            // set; a null or empty channel list leaves it unavailable.
            if (widgetStruct.MyType == WidgetTypes.MultiDigitalReadOut)
            {
                if (widgetStruct.DataChannels != null)
                {
                    foreach (DataChannel channel in widgetStruct.DataChannels)
                    {
                        if (channel.AvailableInECU == true)
                        {
                            isWidgetAvailable = true;
                            break;
                        }
                    }
                }
            }
            else if (widgetStruct.MyType == WidgetTypes.TriggerLoggerViewer)
            {
                isWidgetAvailable = true;
            }
            else
            {
                // Every other type is available only if the data model has an entity with the
                // record's data source id.
                isWidgetAvailable = DataManager.EntityExists(MyDataSourceID);
            }

            widgetStruct.IsAvailable = isWidgetAvailable;

            return AddNewWidget(widgetStruct);
        }

        /// <summary>
        /// Appends without any check; IsAvailable stays as the caller set it, and adding the same
        /// record twice stores it twice.
        /// </summary>
        public WidgetStruct AddNewWidget(WidgetStruct widgetStruct)
        {
            Widgets.Add(widgetStruct);

            return widgetStruct;
        }

        public void SaveTabToXML()
        {
            var ls = new List<LayoutTabWidget>();

            // Every value is written as a string. The base entry carries MasterDataId, the multi
            // readout entry carries its channels and alignment instead, and the trigger logger
            // entry carries only position and size.
            foreach (var widgetStruct in Widgets)
            {
                var type = widgetStruct.MyType;

                LayoutTabWidget layoutTabWidget;
                if (type == WidgetTypes.TriggerLoggerViewer)
                {
                    layoutTabWidget = new TriggerLoggerViewerLayoutTabWidget()
                    {
                        Type = WidgetTypeXMLReference[type],
                        LocX = widgetStruct.LocX.ToString(),
                        LocY = widgetStruct.LocY.ToString(),
                        SizeX = widgetStruct.SizeX.ToString(),
                        SizeY = widgetStruct.SizeY.ToString()
                    };
                }
                else if (type == WidgetTypes.MultiDigitalReadOut)
                {
                    layoutTabWidget = new MultiDroLayoutTabWidget()
                    {
                        Type = WidgetTypeXMLReference[type],
                        LocX = widgetStruct.LocX.ToString(),
                        LocY = widgetStruct.LocY.ToString(),
                        SizeX = widgetStruct.SizeX.ToString(),
                        SizeY = widgetStruct.SizeY.ToString(),
                        DataChannels = widgetStruct.DataChannels,
                        Alignment = widgetStruct.Alignment
                    };
                }
                else
                {
                    layoutTabWidget = new LayoutTabWidget()
                    {
                        Type = WidgetTypeXMLReference[type],
                        LocX = widgetStruct.LocX.ToString(),
                        LocY = widgetStruct.LocY.ToString(),
                        SizeX = widgetStruct.SizeX.ToString(),
                        SizeY = widgetStruct.SizeY.ToString(),
                        MasterDataId = widgetStruct.MyDataSourceID.ToString()
                    };
                }

                if (widgetStruct.TimeFrame != null)
                {
                    // Writes the TimeFrame's Value, which LoadTabFromXML parses back as a long.
                    layoutTabWidget.TimeFrame = widgetStruct.TimeFrame.Value.ToString();
                }

                // Each optional channel is split into its id and metric; a null or empty array
                // leaves the entry's OptionalChannels unset.
                if (widgetStruct.OptionalChannels != null && widgetStruct.OptionalChannels.Length > 0)
                {
                    layoutTabWidget.OptionalChannels = widgetStruct.OptionalChannels.Select(x =>
                    {
                        var (id, metric) = x;
                        {
                            return new LayoutTabWidgetOptionalChannel(id, metric);
                        }
                    }).ToArray();
                }

                // Decimals are written only for the three types that LoadTabFromXML reads them
                // for, so the two methods must keep the same type list.
                if (type == WidgetTypes.DigitalReadOut || type == WidgetTypes.GaugeStyle1 || type == WidgetTypes.AngularGauge)
                {
                    layoutTabWidget.Decimals = widgetStruct.DecimalPlaces.ToString();
                }

                if (type == WidgetTypes.GaugeStyle1)
                {
                    // float ToString and the float.Parse used during loading both follow the
                    // current culture, so the file is read back correctly only under a culture
                    // with the same number format.
                    layoutTabWidget.MinValue = widgetStruct.MinValue.ToString();
                    layoutTabWidget.MaxValue = widgetStruct.MaxValue.ToString();
                    layoutTabWidget.Divisions = widgetStruct.Divisions.ToString();
                    layoutTabWidget.MinWarning = widgetStruct.MinWarning.ToString();
                    layoutTabWidget.MaxWarning = widgetStruct.MaxWarning.ToString();
                }

                if (type == WidgetTypes.TwoDView)
                {
                    layoutTabWidget.Follow = widgetStruct.Follow.ToString();
                    layoutTabWidget.View3D = widgetStruct.View3D.ToString();
                }

                ls.Add(layoutTabWidget);
            }

            // Reloads the whole layout file so the other tabs are written back unchanged and only
            // this tab's widget list is replaced.
            var layout = LayoutHelper.LoadLayout(XMLFilePath);

            if (layout.Items == null)
            {
                // With no tabs in the file, a single visible tab holding these widgets is created.
                layout.Items = new LayoutTab[] { new LayoutTab() { Name = DisplayName, Display = "True", Widget = ls.ToArray() } };
            }
            else
            {
                // Only the first tab whose Name equals DisplayName gets the new widget list.
                for (var j = 0; j < layout.Items.Length; j++)
                {
                    if (layout.Items[j].Name.Equals(DisplayName))
                    {
                        layout.Items[j].Widget = ls.ToArray();
                        break;
                    }
                }
            }

            XmlHelper.CreateXML(layout, XMLFilePath);
        }

        /// <summary>
        /// Turns the entries of TabObject into widget records. It iterates the widget types in enum
        /// order and adds the matching entries for each type, so records end up grouped by type
        /// rather than in file order.
        /// </summary>
        private void LoadTabFromXML()
        {
            foreach (WidgetTypes CurrentWidgetType in Enum.GetValues(typeof(WidgetTypes)))
            {
                // With no widget array, the method returns early and the final log line is
                // skipped.
                if (TabObject.Widget == null)
                {
                    return;
                }

                var xmlWidgetStructArray = TabObject.Widget.Where(x => x.Type.Equals(WidgetTypeXMLReference[CurrentWidgetType])).ToList();

                for (var i = 0; i < xmlWidgetStructArray.Count; i++)
                {
                    WidgetTypes type = CurrentWidgetType;
                    // int.Parse throws on a missing or non-numeric position or size, which stops
                    // loading the rest of the tab.
                    int LocX = int.Parse(xmlWidgetStructArray[i].LocX);
                    int LocY = int.Parse(xmlWidgetStructArray[i].LocY);
                    int SizeX = int.Parse(xmlWidgetStructArray[i].SizeX);
                    int SizeY = int.Parse(xmlWidgetStructArray[i].SizeY);
                    // A missing MasterDataId becomes 0, as for the multi readout and trigger
                    // logger entries, which save none.
                    ushort MyDataSourceID = xmlWidgetStructArray[i].MasterDataId != null ? ushort.Parse(xmlWidgetStructArray[i].MasterDataId) : (ushort)0;

                    int decimalPlaces = 0;
                    float minValue = 0f;
                    float maxValue = 0f;
                    int divisions = 0;
                    float minWarning = 0f;
                    float maxWarning = 0f;
                    // Convert.ToBoolean returns false for a null string, so a missing Follow or
                    // View3D value reads as false.
                    bool follow = Convert.ToBoolean(xmlWidgetStructArray[i].Follow);
                    bool view3D = Convert.ToBoolean(xmlWidgetStructArray[i].View3D);
                    List<OptionalChannel> optionalChannels = new List<OptionalChannel>();
                    List<DataChannel> dataChannels = null;
                    int alignment = 0;

                    TimeFrame tf = null;
                    if (xmlWidgetStructArray[i].TimeFrame != null)
                    {
                        tf = new TimeFrame (long.Parse(xmlWidgetStructArray[i].TimeFrame));
                    }

                    // Null entries in the optional channel array are skipped and not turned into
                    // channels.
                    if (xmlWidgetStructArray[i].OptionalChannels != null)
                    {
                        for (int y = 0; y < xmlWidgetStructArray[i].OptionalChannels.Length; y++)
                        {
                            if (xmlWidgetStructArray[i].OptionalChannels[y] != null)
                            {
                                var (id, metric) = xmlWidgetStructArray[i].OptionalChannels[y];
                                optionalChannels.Add(new OptionalChannel(id, metric));
                            }
                        }
                    }

                    if (type == WidgetTypes.DigitalReadOut || type == WidgetTypes.GaugeStyle1 || type == WidgetTypes.AngularGauge)
                    {
                        decimalPlaces = (xmlWidgetStructArray[i].Decimals == null) ? 0 : int.Parse(xmlWidgetStructArray[i].Decimals);
                    }

                    if (type == WidgetTypes.GaugeStyle1)
                    {
                        // A missing gauge value becomes 0 here, unlike AddNewWidget's defaults of
                        // 100 for the maximums and 10 for the divisions.
                        minValue = (xmlWidgetStructArray[i].MinValue == null) ? 0f : float.Parse(xmlWidgetStructArray[i].MinValue);
                        maxValue = (xmlWidgetStructArray[i].MaxValue == null) ? 0f : float.Parse(xmlWidgetStructArray[i].MaxValue);
                        divisions = (xmlWidgetStructArray[i].Divisions == null) ? 0 : int.Parse(xmlWidgetStructArray[i].Divisions);
                        minWarning = (xmlWidgetStructArray[i].MinWarning == null) ? 0f : float.Parse(xmlWidgetStructArray[i].MinWarning);
                        maxWarning = (xmlWidgetStructArray[i].MaxWarning == null) ? 0f : float.Parse(xmlWidgetStructArray[i].MaxWarning);
                    }
                    
                    if (type == WidgetTypes.MultiDigitalReadOut)
                    {
                        // The cast needs the deserializer to have produced a
                        // MultiDroLayoutTabWidget for this entry; any other entry type throws
                        // InvalidCastException.
                        dataChannels = ((MultiDroLayoutTabWidget)xmlWidgetStructArray[i]).DataChannels;
                        alignment = ((MultiDroLayoutTabWidget)xmlWidgetStructArray[i]).Alignment;
                    }

                    // AddNewWidget works out availability afresh from the current data model, so a
                    // widget saved as shown may load as unavailable.
                    AddNewWidget(type, LocX, LocY, SizeX, SizeY, MyDataSourceID, 
                        decimalPlaces, dataChannels, alignment, minValue, maxValue, divisions, minWarning, maxWarning,
                        tf, optionalChannels.ToArray(), follow, view3D);
                }
            }

            Logger.LogInfo("{0}:{1}:TAB[{2}] total widgets loaded to tab structure.", LogTitle.TabViewController, nameof(LoadTabFromXML), DisplayName);
        }

    }
}
