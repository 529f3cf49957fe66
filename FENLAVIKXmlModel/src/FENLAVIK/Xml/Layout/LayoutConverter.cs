/*
 * Builds a new version 2 layout from a version 1 layout, and returns null for null input. Each tab
 * keeps its name and display flag. Each widget is mapped by its Type code to a V2 widget class,
 * turning its string attributes into numbers and booleans. A widget with an unknown code, or one
 * whose parse or cast throws, is left out without any message. The rest of its tab is still
 * converted.
 */
using FENLAVIK.Xml.Model.Layout.V2;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using LayoutV1 = FENLAVIK.Xml.Model.Layout.V1;
using T2 = FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DataChannelV1 = FENLAVIK.Xml.Model.Layout.V1.DataChannel;

namespace FENLAVIK.Xml.Layout
{
    /// <summary>
    /// Converts between layouts of different versions.
    /// </summary>
    public class LayoutConverter: ILayoutConverter
    {
        /// <summary>
        /// The Type codes below are matched exactly and case-sensitively. A widget with any other
        /// code produces no V2 widget.
        /// </summary>
        public readonly string TYPE_ODV = "ODV";

        public readonly string TYPE_TDV = "TDV";

        public readonly string TYPE_DRV = "DRV";

        public readonly string TYPE_GS1 = "GS1";

        public readonly string TYPE_DROH = "DROH";

        public readonly string TYPE_MDRO = "MDRO";

        public readonly string TYPE_TLV = "TLV";

        /// <summary>
        /// Copies type Widget generic fields
        /// </summary>
        /// <param name="newWidget">New widget.</param>
        /// <param name="oldWidget">Old widget.</param>
        private void CopyGeneric(Widget newWidget, LayoutV1.LayoutTabWidget oldWidget)
        {
            // int.Parse throws on null, blank or non-integer text; for example, "12" gives 12 but
            // "12.5" throws. The exception reaches the try in Convert, which drops the widget.
            newWidget.X = int.Parse(oldWidget.LocX);
            newWidget.Y = int.Parse(oldWidget.LocY);
            newWidget.Width = int.Parse(oldWidget.SizeX);
            newWidget.Height = int.Parse(oldWidget.SizeY);
        }

        /// <summary>
        /// Converts the specified layout version 1 to version 2.
        /// </summary>
        /// <returns>The converted layout.</returns>
        /// <param name="layout">Layout.</param>
        public Model.Layout.V2.Layout Convert(LayoutV1.Layout layout)
        {
            // Stays null when the input is null, so callers get null back instead of an empty
            // layout.
            Model.Layout.V2.Layout newLayout = null;

            if (layout != null)
            {
                newLayout = new Model.Layout.V2.Layout();
                newLayout.Version = "2.0";

                List<Tab> newTabs = new List<Tab>();

                foreach (LayoutV1.LayoutTab oldTab in layout.Tabs)
                {
                    Tab newTab = new Tab();
                    // A null or blank Display gives false without parsing. Any other value must be
                    // "true" or "false" in any letter case, or bool.Parse throws. This line runs
                    // outside the per-widget try, so that exception leaves Convert.
                    newTab.Display = !string.IsNullOrWhiteSpace(oldTab.Display) && bool.Parse(oldTab.Display);
                    newTab.Name = oldTab.Name;

                    List<Widget> newWidgets = new List<Widget>();

                    if (oldTab.Widgets != null)
                    {
                        // Widgets are read in index order, so the V2 tab keeps the V1 widget
                        // order, minus any widgets that were dropped.
                        for (int i = 0; i < oldTab.Widgets.Count(); i++)
                        {
                            // Wrapping each widget separately means one bad widget loses only
                            // itself. The empty catch swallows the failure.
                            try
                            {
                                LayoutV1.LayoutTabWidget oldWidget = oldTab.Widgets[i];

                                // Only the first matching branch runs. A code that matches no
                                // branch falls through, and nothing is added.
                                if (TYPE_ODV.Equals(oldWidget.Type))
                                {
                                    Table1DWidget newWidget = new Table1DWidget();
                                    CopyGeneric(newWidget, oldWidget);
                                    newWidget.Table = new Model.Layout.V2.Widgets.DataChannel.Table()
                                    {
                                        Id = ushort.Parse(oldWidget.MasterDataId)
                                    };
                                    newWidgets.Add(newWidget);
                                }
                                else if (TYPE_TDV.Equals(oldWidget.Type))
                                {
                                    Table2DWidget newWidget = new Table2DWidget();
                                    CopyGeneric(newWidget, oldWidget);
                                    newWidget.Table = new Model.Layout.V2.Widgets.DataChannel.Table()
                                    {
                                        Id = ushort.Parse(oldWidget.MasterDataId)
                                    };
                                    // Both Follow and View3D must be present and be boolean text.
                                    // A missing attribute makes bool.Parse throw, and the whole
                                    // widget is lost.
                                    newWidget.Follow = bool.Parse(oldWidget.Follow);
                                    newWidget.View3D = bool.Parse(oldWidget.View3D);
                                    newWidgets.Add(newWidget);
                                }
                                else if (TYPE_DRV.Equals(oldWidget.Type))
                                {
                                    DriverWidget newWidget = new DriverWidget();
                                    CopyGeneric(newWidget, oldWidget);
                                    newWidget.Driver = new Model.Layout.V2.Widgets.DataChannel.Driver()
                                    {
                                        Id = ushort.Parse(oldWidget.MasterDataId)
                                    };
                                    newWidgets.Add(newWidget);
                                }
                                else if (TYPE_GS1.Equals(oldWidget.Type))
                                {
                                    GaugeWidget newWidget = new GaugeWidget();
                                    CopyGeneric(newWidget, oldWidget);
                                    // All six attributes (Divisions, MinValue, MaxValue, Decimals,
                                    // MinWarning, MaxWarning) must parse, or the gauge is dropped.
                                    // float.Parse reads numbers in the current culture's format.
                                    newWidget.Divisions = int.Parse(oldWidget.Divisions);
                                    newWidget.MinValue = float.Parse(oldWidget.MinValue);
                                    newWidget.MaxValue = float.Parse(oldWidget.MaxValue);
                                    newWidget.DataLink = new Model.Layout.V2.Widgets.DataChannel.DataLink()
                                    {
                                        Id = ushort.Parse(oldWidget.MasterDataId),
                                        DecimalPlaces = int.Parse(oldWidget.Decimals),
                                        MinWarning = float.Parse(oldWidget.MinWarning),
                                        MaxWarning = float.Parse(oldWidget.MaxWarning)
                                    };
                                    newWidgets.Add(newWidget);
                                }
                                else if (TYPE_DROH.Equals(oldWidget.Type))
                                {
                                    HistogramWidget newWidget = new HistogramWidget();
                                    CopyGeneric(newWidget, oldWidget);

                                    // The master channel comes first, then the optional channels
                                    // in file order, each with two decimal places. For example,
                                    // master "5" with optional "7" and "9" gives links 5, 7, 9.
                                    List<T2.DataLink> newDataLinks = new List<T2.DataLink>();
                                    newDataLinks.Add(new T2.DataLink()
                                    {
                                        Id = ushort.Parse(oldWidget.MasterDataId),
                                        DecimalPlaces = 2
                                    });
                                    if (oldWidget.OptionalChannels != null)
                                    {
                                        foreach (LayoutV1.WidgetOptionalChannel oldOptionalChannel in oldWidget.OptionalChannels)
                                        {
                                            newDataLinks.Add(new T2.DataLink()
                                            {
                                                Id = ushort.Parse(oldOptionalChannel.DataId),
                                                DecimalPlaces = 2
                                            });
                                        }
                                    }

                                    newWidget.DataLinks = new ObservableCollection<T2.DataLink>(newDataLinks);
                                    // TimeFrame is parsed after the data links are built, so a bad
                                    // TimeFrame still throws and drops the widget.
                                    newWidget.TimeFrame = long.Parse(oldWidget.TimeFrame);
                                    newWidgets.Add(newWidget);
                                }
                                else if (TYPE_MDRO.Equals(oldWidget.Type))
                                {
                                    DigitalReadoutWidget newWidget = new DigitalReadoutWidget();
                                    CopyGeneric(newWidget, oldWidget);

                                    List<T2.DataLink> newDataLinks = new List<T2.DataLink>();
                                    // The cast only works on a MultiDroWidget instance; for any
                                    // other object it throws InvalidCastException, and the widget
                                    // is dropped. Its channels are already typed, so they are
                                    // copied without parsing.
                                    foreach (DataChannelV1 oldDataChannel in ((LayoutV1.MultiDroWidget)oldWidget).DataChannels)
                                    {
                                        newDataLinks.Add(new T2.DataLink()
                                        {
                                            Id = oldDataChannel.DataId,
                                            DecimalPlaces = oldDataChannel.DecimalPlaces
                                        });
                                    }

                                    newWidget.DataLinks = new ObservableCollection<T2.DataLink>(newDataLinks);
                                    newWidget.Alignment = ((LayoutV1.MultiDroWidget)oldWidget).Alignment;
                                    newWidgets.Add(newWidget);
                                }
                                else if (TYPE_TLV.Equals(oldWidget.Type))
                                {
                                    // Only position and size are carried over for this type.
                                    TriggerLoggerWidget newWidget = new TriggerLoggerWidget();
                                    CopyGeneric(newWidget, oldWidget);
                                    newWidgets.Add(newWidget);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    // The tab is always added, even when no widgets were converted. A tab with
                    // null Widgets gets an empty collection.
                    newTab.Widgets = new ObservableCollection<Widget>(newWidgets);

                    newTabs.Add(newTab);
                }

                newLayout.Tabs = new ObservableCollection<Tab>(newTabs);
            }

            return newLayout;
        }
    }
}
