/*
 * Exposes one DataLink slot of a HistogramWidget as a bindable channel for the histogram view. The
 * constructor copies the link's color, range, visibility and the widget's time frame, then keeps
 * them current through the link's and widget's PropertyChanged events. A
 * DataLinkModelChangeNotifier follows the live DataLinkModel behind the link. On each switch, the
 * handlers detach from the old model's HistoricalValues and clear the local DataModel. They then
 * copy the new model's history and subscribe to its incremental changes, so DataModel stays a
 * local mirror of that history.
 */
using System.Drawing;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Component.Widgets.Histograms;
using FENLAVIK.UI.Component.Widgets.ModelChanges;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using System;
using System.Collections.Specialized;

namespace FENLAVIK.UI.Model.Widgets.Histograms
{
    public class V2HistogramChannelModel : BindableBase, IV2HistogramChannelModel, IDisposable
    {
        private ushort id;
        public ushort Id
        {
            get { return id; }
            set { SetProperty(ref id, value, nameof(Id)); }
        }

        private Color color;
        public Color Color
        {
            get { return color; }
            set { SetProperty(ref color, value, nameof(Color)); }
        }

        private bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set { SetProperty(ref isVisible, value, nameof(IsVisible)); }
        }

        private IDataModel<DataLinkModelValue> dataModel;
        public IDataModel<DataLinkModelValue> DataModel
        {
            get { return dataModel; }
            set { SetProperty(ref dataModel, value, nameof(DataModel)); }
        }

        private TimeFrame timeFrame;
        public TimeFrame TimeFrame
        {
            get { return timeFrame; }
            set { SetProperty(ref timeFrame, value, nameof(TimeFrame)); }
        }

        private float? minimum;
        public float? Minimum
        {
            get { return minimum; }
            set { SetProperty(ref minimum, value, nameof(Minimum)); }
        }

        private float? maximum;
        public float? Maximum
        {
            get { return maximum; }
            set { SetProperty(ref maximum, value, nameof(Maximum)); }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value, nameof(Title)); }
        }

        private IApplicationModel ApplicationModel { get; set; }
        private DataLinkModelChangeNotifier DataModelChangeNotifier { get; set; }
        private HistogramWidget Widget { get; set; }
        /// <summary>
        /// Position of this channel in Widget.DataLinks; it is fixed for the model's lifetime.
        /// </summary>
        private int Index { get; set; }
        private DataLink DataLink { get; set; }
        private bool disposedValue;

        public V2HistogramChannelModel(IApplicationModel applicationModel, HistogramWidget widget, int index)
        {
            ApplicationModel = applicationModel;
            Widget = widget;
            Index = index;
            // The channel keeps this DataLink instance for its lifetime. It holds onto this
            // instance even if Widget.DataLinks is later changed.
            DataLink = Widget.DataLinks[Index];
            Color = DataLink.Color.ToSystemColor();
            Minimum = DataLink.Minimum;
            Maximum = DataLink.Maximum;
            // An Id of 0 marks an empty slot, such as the placeholders V2HistogramWidgetModel
            // adds, so that slot starts hidden.
            IsVisible = DataLink.Id > 0;
            // A new TimeFrame is built from the widget's stored value and replaced again in
            // Widget_PropertyChanged.
            TimeFrame = new TimeFrame(Widget.TimeFrame);
            DataModel = new DataModel<DataLinkModelValue>();

            DataModelChangeNotifier = new DataLinkModelChangeNotifier(applicationModel);
            // Both handlers are attached before DataId is assigned, so any change events raised by
            // that first assignment are already handled.
            DataModelChangeNotifier.DataModelChanging += DataModelChangeNotifier_DataModelChanging;
            DataModelChangeNotifier.DataModelChanged += DataModelChangeNotifier_DataModelChanged;
            DataModelChangeNotifier.DataId = widget.DataLinks[index];
            DataLink.PropertyChanged += DataLink_PropertyChanged;
            Widget.PropertyChanged += Widget_PropertyChanged;
        }

        private void DataLink_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if(e.PropertyName.Equals("Id"))
            {
                // The same DataLink is handed back to the notifier so it works with the changed
                // Id. Visibility is then recomputed, so a link reset to Id 0 ends hidden even if a
                // model was just attached.
                DataModelChangeNotifier.DataId = DataLink;
                IsVisible = DataLink.Id > 0;
            }
            else if(e.PropertyName.Equals("Color"))
            {
                Color = DataLink.Color.ToSystemColor();
            }
            else if(e.PropertyName.Equals("Minimum"))
            {
                Minimum = DataLink.Minimum;
            }
            else if(e.PropertyName.Equals("Maximum"))
            {
                Maximum = DataLink.Maximum;
            }
        }

        private void DataModelChangeNotifier_DataModelChanging(object sender, DataLinkModel e)
        {
            // A null argument means there was no previous model, so there is nothing to detach or
            // clear.
            if(e != null)
            {
                e.HistoricalValues.CollectionChanged -= DataLinkModel_HistoricalValuesChanged;
                // Clearing before the next model's history is added keeps values of two data links
                // from mixing in one histogram.
                DataModel.Clear();
                IsVisible = false;
                Title = "";
            }
        }

        private void DataModelChangeNotifier_DataModelChanged(object sender, DataLinkModel e)
        {
            if (e != null)
            {
                // The existing history is copied first and the subscription is made afterwards.
                // Later additions then arrive only as collection events and are not added twice.
                DataModel.AddRange(e.HistoricalValues);
                e.HistoricalValues.CollectionChanged += DataLinkModel_HistoricalValuesChanged;
                IsVisible = true;
                Title = e.Name;
            }
        }

        private void DataLinkModel_HistoricalValuesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // NOTE: No support for NotifyCollectionChangedAction.Move or Replace is needed since no such case can occur in the observable collection
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // OldItems is an untyped IList, so it is copied into a typed array for
                // RemoveRange. For example, two removed values give a two-element array.
                DataLinkModelValue[] array = new DataLinkModelValue[e.OldItems.Count];
                e.OldItems.CopyTo(array, 0);
                DataModel.RemoveRange(array);
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                DataLinkModelValue[] array = new DataLinkModelValue[e.NewItems.Count];
                e.NewItems.CopyTo(array, 0);
                DataModel.AddRange(array);
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A Reset carries no item list, so the whole mirror is emptied.
                DataModel.Clear();
            }
        }

        private void Widget_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals("TimeFrame"))
            {
                // The channel gets a fresh TimeFrame object, so bindings on TimeFrame see a
                // change.
                TimeFrame = new TimeFrame(Widget.TimeFrame);
            }
        }

        /// <summary>
        /// The disposedValue flag makes repeated calls harmless. Only the notifier is disposed, and
        /// only when called from Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    DataModelChangeNotifier.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }
    }
}
