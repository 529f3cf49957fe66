/*
 * Drives a histogram widget view: when a widget is displayed, the view takes the widget's time
 * frame, the handlers for time-frame changes and add-channel clicks are attached, and one channel
 * controller is built for each channel model. The time frame flows both ways: a change in the view
 * writes Model.Widget.TimeFrame, and a TimeFrame property change on the widget pushes a new
 * TimeFrame object to the view. Clearing the widget or disposing the view detaches both view
 * handlers.
 */
namespace FENLAVIK.UI.Controllers.Widgets.Histograms
{
    using System;

    using FENLAVIK.UI.Component.Widgets.Histograms;
    using FENLAVIK.UI.Model.Widgets.Histograms;
    using FENLAVIK.UI.Views.Widgets.Histograms;
    using FENLAVIK.Util.ComponentModel;
    using FENLAVIK.Xml.Model.Layout.V2.Widgets;

    public class V2DROHistogramController : WidgetController<IV2HistogramView, IV2HistogramModel, HistogramWidget>
    {

        public V2DROHistogramController(IV2HistogramView view, IV2HistogramModel model) :
            base(view, model)
        {
        }

        private void OnViewAddChannelClick(object sender, EventArgs e)
        {
            // ShowDialog is modal, so this handler returns only after the add-channel form closes.
            DigitalReadoutHistogramAddChannelForm addChannelForm = new DigitalReadoutHistogramAddChannelForm(Model.ApplicationModel, Model.Widget);
            addChannelForm.ShowDialog();
        }

        private void OnViewTimeFrameChanged(object sender, EventArgs e)
        {
            Model.Widget.TimeFrame = View.TimeFrame.Value;
        }

        protected override void OnViewDisposed(object sender, EventArgs e)
        {
            base.OnViewDisposed(sender, e);

            View.AddChannelClick -= OnViewAddChannelClick;
            View.TimeFrameChanged -= OnViewTimeFrameChanged;
        }

        protected override void OnWidgetPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Calls the base OnModelPropertyChanged before its own check for a TimeFrame change.
            base.OnModelPropertyChanged(sender, e);

            if (e.PropertyName.Equals(nameof(HistogramWidget.TimeFrame)))
            {
                View.TimeFrame = new TimeFrame(Model.Widget.TimeFrame);
            }
        }

        protected override void OnWidgetDisplay(HistogramWidget newWidget)
        {
            View.TimeFrame = new TimeFrame(newWidget.TimeFrame);

            // Removing the handler before adding it keeps a repeated display from attaching it
            // twice.
            View.TimeFrameChanged -= OnViewTimeFrameChanged;
            View.TimeFrameChanged += OnViewTimeFrameChanged;

            //Wire view adding channels
            View.AddChannelClick -= OnViewAddChannelClick;
            View.AddChannelClick += OnViewAddChannelClick;

            //Create the channels
            foreach (IV2HistogramChannelModel channelModel in Model.ChannelModels)
            {
                // Each channel gets its own view from CreateChannel in the channel model's colour;
                // the controller reference is not kept here.
                new V2HistogramChannelController(View.CreateChannel(channelModel.Color), channelModel);
            }
        }

        protected override void OnWidgetClear(HistogramWidget oldWidget)
        {
            View.TimeFrameChanged -= OnViewTimeFrameChanged;
            View.AddChannelClick -= OnViewAddChannelClick;
        }
    }
}
