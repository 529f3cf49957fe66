/*
 * Connects a digital-readout histogram view to the histogram widget held by its model, and keeps
 * the time frame in step in both directions. Time-frame edits in the view are written into the
 * widget. Widget TimeFrame changes and widget display push a fresh TimeFrame, built from the
 * widget's value, back into the view. The add-channel button opens a modal form that gets the
 * application model and the current widget.
 */
using FENLAVIK.UI.Component.Widgets.Histograms;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Widgets;
using FENLAVIK.UI.Views.Widgets.Histograms;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;

namespace FENLAVIK.UI.Controllers.Widgets.Histograms
{
	public class DigitalReadoutHistogramController : WidgetController<IDigitalReadoutHistogramControl, IWidgetModel<HistogramWidget>, HistogramWidget>
	{
		protected IApplicationModel ApplicationModel { get; private set; }
		public DigitalReadoutHistogramController(IDigitalReadoutHistogramControl view, IWidgetModel<HistogramWidget> model, IApplicationModel applicationModel) : base(view, model)
		{
			ApplicationModel = applicationModel;

			View.TimeFrameChanged += OnViewTimeFrameChanged;
			View.AddChannelClick += OnViewAddChannelClick;
		}

		private void OnViewAddChannelClick(object sender, EventArgs e)
		{
			DigitalReadoutHistogramAddChannelForm addChannelForm = new DigitalReadoutHistogramAddChannelForm(ApplicationModel, Model.Widget);
			addChannelForm.ShowDialog();
		}

		private void OnViewTimeFrameChanged(object sender, EventArgs e)
		{
			// With no widget displayed, a time-frame edit in the view is simply dropped.
			if (Model.Widget != null)
			{
				Model.Widget.TimeFrame = View.TimeFrame.Value;
			}
		}

		protected override void OnViewDisposed(object sender, EventArgs e)
		{
			base.OnViewDisposed(sender, e);

			View.TimeFrameChanged -= OnViewTimeFrameChanged;
		}

		protected override void OnWidgetPropertyChanged(object sender, Util.ComponentModel.PropertyValueChangedEventArgs e)
		{
			base.OnModelPropertyChanged(sender, e);

			if (e.PropertyName.Equals("TimeFrame"))
			{
				// A new TimeFrame is built from the widget's value rather than assigning the value
				// itself.
				View.TimeFrame = new TimeFrame(Model.Widget.TimeFrame);
			}
		}

		protected override void OnWidgetDisplay(HistogramWidget newWidget)
		{
			View.TimeFrame = new TimeFrame(Model.Widget.TimeFrame);
		}

		protected override void OnWidgetClear(HistogramWidget oldWidget)
		{
			
		}
	}
}
