/*
 * Keeps gauge settings in step between a gauge view and the GaugeWidget held by the model. View
 * edits to divisions, minimum and maximum values, and minimum and maximum warnings are written to
 * Model.Widget when a widget is set. Widget property changes are pushed back to the view by
 * property name, and displaying a widget copies all five settings into the view. Warnings are
 * nullable and are copied to the view only when they have a value, so clearing one leaves the
 * view's last warning showing.
 */
using FENLAVIK.UI.Model.Widgets;
using FENLAVIK.UI.Views.Widgets.Gauge;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;

namespace FENLAVIK.UI.Controllers.Widgets.Gauges
{
    public class GaugeController : WidgetController<IGaugeControl, IWidgetModel<GaugeWidget>, GaugeWidget>
    {
        public GaugeController(IGaugeControl view, IWidgetModel<GaugeWidget> model) : base(view, model)
        {
            View.DivisionsChanged += View_DivisionsChanged;
            View.MinValueChanged += View_MinValueChanged;
            View.MaxValueChanged += View_MaxValueChanged;
            View.MinWarningChanged += View_MinWarningChanged;
            View.MaxWarningChanged += View_MaxWarningChanged;
        }

        private void View_MaxWarningChanged(object sender, EventArgs e)
        {
            // With no widget assigned, a view edit is dropped.
            if (Model.Widget != null)
            {
                Model.Widget.MaxWarning = View.MaxWarning;
            }
        }

        private void View_MinWarningChanged(object sender, EventArgs e)
        {
            if (Model.Widget != null)
            {
                Model.Widget.MinWarning = View.MinWarning;
            }
        }

        private void View_MaxValueChanged(object sender, EventArgs e)
        {
            if (Model.Widget != null)
            {
                Model.Widget.MaxValue = View.MaxValue;
            }
        }

        private void View_MinValueChanged(object sender, EventArgs e)
        {
            if (Model.Widget != null)
            {
                Model.Widget.MinValue = View.MinValue;
            }
        }

        private void View_DivisionsChanged(object sender, EventArgs e)
        {
            if (Model.Widget != null)
            {
                Model.Widget.Divisions = View.Divisions;
            }
        }

        /// <summary>
        /// The base handler runs first, then the five view subscriptions made in the constructor
        /// are removed.
        /// </summary>
        protected override void OnViewDisposed(object sender, EventArgs e)
        {
            base.OnViewDisposed(sender, e);
            View.DivisionsChanged -= View_DivisionsChanged;
            View.MinValueChanged -= View_MinValueChanged;
            View.MaxValueChanged -= View_MaxValueChanged;
            View.MinWarningChanged -= View_MinWarningChanged;
            View.MaxWarningChanged -= View_MaxWarningChanged;
        }

        protected override void OnWidgetPropertyChanged(object sender, Util.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            // Divisions, MinValue and MaxValue take the event's new value as an int. The warnings
            // are read back from the widget, because they may be null.
            if (e.PropertyName.Equals("Divisions"))
            {
                View.Divisions = (int)e.NewValue;
            }
            else if (e.PropertyName.Equals("MinValue"))
            {
                View.MinValue = (int)e.NewValue;
            }
            else if (e.PropertyName.Equals("MaxValue"))
            {
                View.MaxValue = (int)e.NewValue;
            }
            else if (e.PropertyName.Equals("MinWarning"))
            {
                if (Model.Widget.MinWarning.HasValue)
                {
                    View.MinWarning = Model.Widget.MinWarning.Value;
                }
            }
            else if (e.PropertyName.Equals("MaxWarning"))
            {
                if (Model.Widget.MaxWarning.HasValue)
                {
                    View.MaxWarning = Model.Widget.MaxWarning.Value;
                }
            }
        }

        protected override void OnWidgetDisplay(GaugeWidget newWidget)
        {
            View.MinValue = newWidget.MinValue;
            View.MaxValue = newWidget.MaxValue;
            View.Divisions = newWidget.Divisions;
            if (newWidget.MinWarning.HasValue)
            {
                View.MinWarning = newWidget.MinWarning.Value;
            }
            if (newWidget.MaxWarning.HasValue)
            {
                View.MaxWarning = newWidget.MaxWarning.Value;
            }
        }

        /// <summary>
        /// Clearing a widget leaves the view showing its last values.
        /// </summary>
        protected override void OnWidgetClear(GaugeWidget oldWidget)
        {
            return;
        }
    }
}
