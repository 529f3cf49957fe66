/*
 * Keeps a digital readout control in step with its model. The constructor pushes colours, name,
 * value with warning state, rolling-trace visibility and history to the view, then wires view
 * events, model events and the application Settings.Default.PropertyChanged before assigning the
 * widget. Model events each refresh one part of the view, while view events prompt the user for
 * decimal places or warning limits and write the answers back to the model. Data-model display and
 * clear show or hide the control, and OnViewDisposed removes every subscription before the base
 * handling runs.
 */
namespace FENLAVIK.UI.Controllers.Widgets.MultiDro
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;

    using FENLAVIK.Models;
    using FENLAVIK.Models.Data;
    using FENLAVIK.Models.Data.DataLink;
    using FENLAVIK.Properties;
    using FENLAVIK.UI.Model.Widgets.MultiDro;
    using FENLAVIK.UI.Providers;
    using FENLAVIK.UI.Views.Widgets.MultiDro;
    using FENLAVIK.Xml.Model.Layout.V2.Widgets;

    public class DigitalReadoutController : DataModelWidgetComponentController<IDigitalReadoutControl, IDigitalReadoutModel, DataLinkModel, DigitalReadoutWidget>
    {

        public DigitalReadoutController(IDigitalReadoutControl view, IDigitalReadoutModel model, DigitalReadoutWidget widget) :
            base(view, model)
        {
            //Set fore and back colors
            View.SetBackColor(Model.BackColor);
            // Every view property is set once here from the model; the handlers below only refresh
            // them on later changes.
            View.SetForeColor(Model.ForeColor);
            View.SetName(Model.Name);
            View.SetValue(Model.Value, Model.HasWarning);
            View.SetRollingTraceVisible(Settings.Default.DigitalReadoutRollingTraceVisible);
            View.SetRollingTraceHistory(Model.RollingTraceHistory);

            //Wire events
            View.ChangeMinWarning += View_ChangeMinWarning;
            View.ChangeMaxWarning += View_ChangeMaxWarning;
            View.ChangeDecimalPlaces += View_ChangeDecimalPlaces;
            Model.BackColorChanged += Model_BackColorChanged;
            Model.ForeColorChanged += Model_ForeColorChanged;
            Model.HasWarningChanged += Model_HasWarningChanged;
            Model.ValueChanged += Model_ValueChanged;
            Model.NameChanged += Model_NameChanged;
            Model.RollingTraceHistoryChanged += Model_RollingTraceHistoryChanged;
            // Settings.Default is shared across the application, so this subscription holds a
            // reference to the controller until OnViewDisposed removes it.
            Settings.Default.PropertyChanged += Settings_PropertyChanged;

            //Set the widget
            Model.Widget = widget;

            // When there is still no data model after the widget is assigned, the control stays
            // hidden until OnDataModelDisplay shows it.
            if (Model.DataModel == null)
            {
                View.SetVisible(false);
            }
        }

        private void Model_NameChanged(object sender, string e)
        {
            View.SetName(Model.Name);
        }

        private void Model_RollingTraceHistoryChanged(object sender, IReadOnlyList<DigitalReadoutHistorySample> e)
        {
            View.SetRollingTraceHistory(e);
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the rolling-trace visibility setting is acted on; the history is sent again
            // along with it.
            if (e.PropertyName.Equals(nameof(Settings.DigitalReadoutRollingTraceVisible)))
            {
                View.SetRollingTraceVisible(Settings.Default.DigitalReadoutRollingTraceVisible);
                View.SetRollingTraceHistory(Model.RollingTraceHistory);
            }
        }

        private void Model_ValueChanged(object sender, string e)
        {
            // The value and warning handlers both call SetValue with value and warning together,
            // so a change in either redraws both.
            View.SetValue(Model.Value, Model.HasWarning);
        }

        private void Model_HasWarningChanged(object sender, bool e)
        {
            View.SetValue(Model.Value, Model.HasWarning);
        }

        private void Model_ForeColorChanged(object sender, Color e)
        {
            View.SetForeColor(Model.ForeColor);
        }

        private void Model_BackColorChanged(object sender, Color e)
        {
            View.SetBackColor(Model.BackColor);
        }

        private void View_ChangeDecimalPlaces(object sender, EventArgs e)
        {

            // The prompt starts empty, and a value is applied only when the user confirms and
            // enters a number; the int cast truncates, so 2.9 becomes 2.
            float? decimalPlaces;

            //Show ui
            if (View.GetUserInput("Please enter decimal places for " + Model.DataModel.Name, default(float?), out decimalPlaces) && decimalPlaces.HasValue)
            {
                Model.SetDecimalPlaces((int)decimalPlaces.Value);
            }
        }

        /// <summary>
        /// The current maximum is offered as the starting text, and the existing minimum is read
        /// again so only the upper limit changes; a confirmed null is passed on as it is.
        /// </summary>
        private void View_ChangeMaxWarning(object sender, EventArgs e)
        {
            //get current max
            float? oldMax = Model.GetMaxWarning();

            float? newMax;

            //Show ui
            if (View.GetUserInput("Please enter an upper limit for " + Model.DataModel.Name, oldMax, out newMax))
            {
                //Change the max
                Model.ChangeWarning(Model.GetId(), Model.GetMinWarning(), newMax);
            }
        }

        /// <summary>
        /// Mirrors the upper-limit prompt: the current minimum is the starting text and the
        /// existing maximum is kept.
        /// </summary>
        private void View_ChangeMinWarning(object sender, EventArgs e)
        {

            //get current min
            float? oldMin = Model.GetMinWarning();

            float? newMin;

            //Show ui
            if (View.GetUserInput("Please enter a lower limit for " + Model.DataModel.Name, oldMin, out newMin))
            {
                //Change the min
                Model.ChangeWarning(Model.GetId(), newMin, Model.GetMaxWarning());
            }
        }

        /// <summary>
        /// Removes exactly the subscriptions made in the constructor, including the Settings one,
        /// before the base handling runs.
        /// </summary>
        protected override void OnViewDisposed(object sender, EventArgs e)
        {
            View.ChangeMinWarning -= View_ChangeMinWarning;
            View.ChangeMaxWarning -= View_ChangeMaxWarning;
            View.ChangeDecimalPlaces -= View_ChangeDecimalPlaces;
            Model.BackColorChanged -= Model_BackColorChanged;
            Model.ForeColorChanged -= Model_ForeColorChanged;
            Model.HasWarningChanged -= Model_HasWarningChanged;
            Model.ValueChanged -= Model_ValueChanged;
            Model.NameChanged -= Model_NameChanged;
            Model.RollingTraceHistoryChanged -= Model_RollingTraceHistoryChanged;
            Settings.Default.PropertyChanged -= Settings_PropertyChanged;
            base.OnViewDisposed(sender, e);
        }

        /// <summary>
        /// Widget display and clear need no work, because the constructor handles the only widget
        /// assignment.
        /// </summary>
        protected override void OnWidgetDisplay(DigitalReadoutWidget newWidget)
        {
        }

        protected override void OnWidgetClear(DigitalReadoutWidget oldWidget)
        {
        }

        /// <summary>
        /// Shows the control, replaces the model's name with the FuelRatioDisplayService formatting
        /// of the data link, and refreshes the value.
        /// </summary>
        protected override void OnDataModelDisplay(DataLinkModel dataModel)
        {
            View.SetVisible(true);
            View.SetName(FuelRatioDisplayService.FormatDataLinkName(dataModel));
            View.SetValue(Model.Value, Model.HasWarning);
        }

        /// <summary>
        /// Hidden rather than cleared, so the last name and value stay on the control while no data
        /// model is set.
        /// </summary>
        protected override void OnDataModelClear(DataLinkModel dataModel)
        {
            View.SetVisible(false);
        }

    }
}
