/*
 * Runs the driver widget. The view stays hidden until a driver data model is displayed. It then
 * shows the driver's name and lock state, plus one data-link row for each editable input link and
 * each editable output link. Each row gets its own DataLinkDriverParamController, bound by link
 * index, so edits go straight into the driver data model. A calibration import loads the file into
 * a separate device model and shows the differences in a review form. If the user confirms, the
 * reviewed candidates go to ApplySelected against the application's device model, and then the
 * driver model is stored.
 */
using FENLAVIK.IO;
using FENLAVIK.Models;
using FENLAVIK.UI.Component.Widgets.Driver;
using FENLAVIK.UI.Forms.Wizards;
using FENLAVIK.UI.Model.Widgets.Driver;
using FENLAVIK.UI.Model.Widgets.Driver.DriverParam;
using FENLAVIK.UI.Model.Wizards.CalibrationImport;
using FENLAVIK.UI.Views.Widgets.Driver;
using FENLAVIK.Util.Log;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FENLAVIK.UI.Controllers.Widgets.Driver
{
    public class DriverController : DataModelWidgetController<IDriverControl, IDriverWidgetModel, Models.Data.Driver.DriverModel, DriverWidget>
    {
        protected static ILogger Logger = LogRepository.Instance["Core"];

        public DriverController(IDriverControl view, UI.Model.Widgets.Driver.IDriverWidgetModel model, DriverWidget widget) : base(view, model)
        {
            // This subscription is removed again in OnViewDisposed. The view and its save button
            // stay hidden until OnDataModelDisplay runs for an actual driver model.
            View.ImportFromCalibrationClick += OnImportFromCalibrationClick;
            View.SetVisible(false);
            View.WidgetMenu.SetSaveButtonVisible(false);
            Model.Widget = widget;
        }

        private void OnImportFromCalibrationClick(object sender, EventArgs e)
        {
            string filePath = View.GetCalibrationFile();

            // A null path ends the import with nothing loaded or changed.
            if (filePath == null) return;

            try
            {
                var deviceDataModelService = Model.ApplicationModel.DEFFileManager;

                // import in a temp model
                DeviceDataModel deviceDataModel = deviceDataModelService.LoadCalibrationDataModel(new FileSource(filePath)).DeviceDataModel;

                // The warning is shown when either the imported device model or the current driver
                // data model is null, so it also covers a widget with no driver displayed.
                if ((deviceDataModel != null) && (Model.DataModel != null))
                {
                    CalibrationImportReviewService reviewService = new CalibrationImportReviewService();
                    // The analysis compares the application's current device model with the
                    // imported one, in the context of this driver's data model.
                    CalibrationImportAnalysis analysis = reviewService.Analyse(Model.ApplicationModel.DeviceDataModel, deviceDataModel, Model.DataModel);

                    using (CalibrationImportReviewForm dialog = new CalibrationImportReviewForm(
                        analysis,
                        Model.ApplicationModel.DeviceDataModel,
                        deviceDataModel,
                        System.IO.Path.GetFileName(filePath)))
                    {
                        // Only OK applies anything; any other dialog result discards the imported
                        // model.
                        if (dialog.ShowDialog(View as IWin32Window) == DialogResult.OK)
                        {
                            // The full candidate list from the analysis is passed in, and
                            // ApplySelected decides which entries are copied into the
                            // application's device model.
                            reviewService.ApplySelected(
                                Model.ApplicationModel.DeviceDataModel,
                                deviceDataModel,
                                analysis.Candidates);

                            // The driver model is stored only after the device model has been
                            // updated, so the stored state includes the imported values.
                            Model.DataModel.Store();
                        }
                    }
                }
                else
                {
                    View.MessageBoxDialog.FlexibleBoxShowWarning("Driver not found in calibration file.", Strings.ImportResult);
                }

            }
            catch (Exception ex)
            {
                // Any exception from loading, reviewing or applying is logged and swallowed, so a
                // bad file does not escape the click handler. The user sees no message in this
                // case.
                Logger.LogError("DriverController:OnImportFromCalibrationClick: Problem importing. " + string.Format("Exception: {0}{1}", Environment.NewLine, ex));
            }
        }

        protected override void OnViewDisposed(object sender, EventArgs e)
        {
            base.OnViewDisposed(sender, e);
            View.ImportFromCalibrationClick -= OnImportFromCalibrationClick;
        }

        protected override void OnUnlockClick(object sender, EventArgs ev)
        {
            base.OnUnlockClick(sender, ev);
            // The base handler runs first. The driver is unlocked only if the user answers Yes and
            // a data model is present, and then both the model flag and the view are updated.
            if (View.MessageBoxDialog.ShowQuestionWithWarning(Strings.DriverUnlockText, Strings.DriverUnlockTitle) == DialogResult.Yes)
            {
                if (Model.DataModel != null)
                {
                    Model.DataModel.Locked = false;
                    View.SetLocked(false);
                }
            }
        }

        protected override void OnSaveClick(object sender, EventArgs e)
        {
            base.OnSaveClick(sender, e);

            var model = Model.DataModel;
            // Store is called only when the non-volatile memory of the driver model is marked
            // dirty, so an unchanged driver is not written.
            if ((model != null) && model.NonVolatileMemoryDirty)
            {
                if (model != null)
                {
                    model.Store();
                }
            }
        }

        protected override void OnDataModelClear(Models.Data.Driver.DriverModel dataModel)
        {
            // This returns the view to the hidden state set in the constructor, and also hides the
            // menu and help buttons that display turned on.
            View.ClearParams();
            View.SetVisible(false);
            View.WidgetMenu.SetSaveButtonVisible(false);
            View.WidgetMenu.SetMenuButtonVisible(false);
            View.WidgetMenu.SetHelpIconButtonVisible(false);
        }

        protected override void OnDataModelDisplay(Models.Data.Driver.DriverModel dataModel)
        {
            View.SetVisible(true);
            View.SetLocked(dataModel.Locked);
            View.WidgetMenu.SetMenuButtonVisible(true);
            View.WidgetMenu.SetHelpIconButtonEnabled(true);
            View.WidgetMenu.SetHelpIconButtonVisible(true);
            // Old parameter rows are removed before new ones are built, so redisplaying the same
            // model does not duplicate rows.
            View.ClearParams();
            View.SetDriverName(dataModel.Name);
            View.SetDriverModel(Model.ApplicationModel, dataModel);

            // Add param rows.
            List<Control> controls = new List<Control>();
            if (dataModel.EditableInputs)
            {
                for (int i = 0; i < dataModel.InputLinkIds.Length; i++)
                {
                    DataLinkControl control = View.CreateDataLinkParam();
                    // The controller is not kept in a field. It stays reachable through its
                    // subscriptions to the control's Disposed event and the row model's
                    // PropertyChanged event.
                    new DriverParam.DataLinkDriverParamController(control, new InputDataLinkParamWidgetModel(Model.ApplicationModel, Model.DataModel, i));
                    controls.Add(control);
                }
            }

            if (dataModel.EditableOutputs)
            {
                for (int j = 0; j < dataModel.OutputLinkIds.Length; j++)
                {
                    DataLinkControl control = View.CreateDataLinkParam();
                    new DriverParam.DataLinkDriverParamController(control, new OutputDataLinkParamWidgetModel(Model.ApplicationModel, Model.DataModel, j));
                    controls.Add(control);
                }
            }

            View.AddParams(controls);
        }

        /// <summary>
        /// Widget changes need no view updates for this controller.
        /// </summary>
        protected override void OnWidgetClear(DriverWidget oldWidget)
        {
            return;
        }

        protected override void OnWidgetDisplay(DriverWidget newWidget)
        {
            return;
        }
    }
}
