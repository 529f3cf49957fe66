/*
 * Histogram models. Each channel has an id, color, visibility, optional minimum and maximum, a
 * title, and a data link data model. The widget model holds the application model and the channel
 * list.
 */
using System.Collections.Generic;
using System.Drawing;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Model.Widgets.Histograms;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Widgets.Histograms
{
    public interface IV2HistogramChannelModel : INotifyPropertyValueChanged
    {
        ushort Id { get; }
        Color Color { get; }
        bool IsVisible { get; set; }
        /// <summary>
        /// Nullable, so either bound can be left without a value.
        /// </summary>
        float? Minimum { get; set; }
        float? Maximum { get; set; }
        string Title { get; set; }
        IDataModel<DataLinkModelValue> DataModel { get; }
    }

    public interface IV2HistogramModel : IWidgetModel<FENLAVIK.Xml.Model.Layout.V2.Widgets.HistogramWidget>, INotifyPropertyValueChanged
    {
        FENLAVIK.UI.Model.Main.IApplicationModel ApplicationModel { get; set; }
        /// <summary>
        /// The list itself is settable, so the whole channel set can be swapped at once.
        /// </summary>
        List<IV2HistogramChannelModel> ChannelModels { get; set; }
    }
}
