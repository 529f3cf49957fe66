using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Component.Widgets.Histograms;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Widgets.Histograms
{
    /// <summary>
    /// Histogram with exactly four channel slots; any missing slots are filled when a widget is
    /// assigned.
    /// </summary>
    internal class V2HistogramWidgetModel : WidgetModel<HistogramWidget>, IV2HistogramModel
    {
        public IApplicationModel ApplicationModel { get; set; }
        public List<IV2HistogramChannelModel> ChannelModels { get; set; } = new List<IV2HistogramChannelModel>();

        public V2HistogramWidgetModel(IApplicationModel applicationModel)
        {
            ApplicationModel = applicationModel;
            PropertyChanged += V2HistogramWidgetModel_PropertyChanged;
        }

        private void V2HistogramWidgetModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Widget"))
            {
                if (Widget == null)
                {
                    ChannelModels.Clear();
                }
                else
                {
                    // A zero time frame means none was saved, so the default is written back to
                    // the widget.
                    if (Widget.TimeFrame == 0)
                    {
                        Widget.TimeFrame = TimeFrame.DEFAULT_TIMEFRAME.Value;
                    }

                    // Channel models are cleared first, so assigning a second widget replaces
                    // the existing channel models.
                    ChannelModels.Clear();
                    for (int i = 0; i < 4; i++)
                    {
                        // Pads the link list up to four entries so the indexer below never runs
                        // out of range.
                        if (Widget.DataLinks.Count < 4)
                        {
                            Widget.DataLinks.Add(new DataLink() { Id = 0, Color = Theme.HistogramSeriesColors[i].ToXmlColor() });
                        }

                        /* 
                        * When inserting a DataLink via XML (via ModifyXml), the Color is not set, because it is set per series color on attached sensors.
                        * Add it here for every this is loaded. 
                        */
                        if (Widget.DataLinks[i].Color == null)
                            Widget.DataLinks[i].Color = Theme.HistogramSeriesColors[i].ToXmlColor();


                        ChannelModels.Add(new V2HistogramChannelModel(ApplicationModel, Widget, i));
                    }
                }
            }
        }
    }
}
