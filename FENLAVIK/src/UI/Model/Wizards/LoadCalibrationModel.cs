/*
 * Runs the load-calibration wizard. LoadCalibration must come first: it reads the calibration from
 * the source through the file manager and keeps the loaded model. When the application already has
 * a device model, it also builds an import analysis against that model. ApplyImportReview may then
 * replace the current result with a reviewed model trimmed to approved items. LoadOnDevice hands
 * whichever model is current to the application model. Most getters read CalibrationLoadResult, so
 * they need a prior load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.IO;
using FENLAVIK.Managers;
using FENLAVIK.Models;
using FENLAVIK.Models.Calibrations;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.Models.Reports;
using FENLAVIK.Util.Log;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.TreeView;
using FENLAVIK.UI.Model.Wizards.CalibrationImport;

namespace FENLAVIK.UI.Model.Wizards
{
    public class LoadCalibrationModel : TreeViewModel, ILoadCalibrationModel
    {
        #region Constructor

        private IApplicationModel ApplicationModel { get; set; }

        private ISource Source { get; set; }

        private CalibrationLoadResult CalibrationLoadResult { get; set; }

        /// <summary>
        /// Keeps the model exactly as loaded. CalibrationModel can later point at the reviewed
        /// model, but the review still uses this original source.
        /// </summary>
        private DeviceDataModel SourceCalibrationModel { get; set; }

        private DeviceDataModel CalibrationModel
        {
            get => CalibrationLoadResult.DeviceDataModel;
        }

        public DataModel[] DataModels
        {
            get
            {
                // Drivers come first in the array, then tables. The result is null when the load
                // produced no model.
                if (CalibrationModel != null)
                {
                    var dataModels = new List<DataModel>();
                    dataModels.AddRange(CalibrationModel.AllDrivers.Values);
                    dataModels.AddRange(CalibrationModel.AllTables.Values);
                    return dataModels.ToArray();
                }
                return null;
            }
        }

        public bool ECUDataModelLoaded
        {
            get => ApplicationModel.DeviceDataModel != null;
        }

        public CalibrationNotes CalibrationNotes
        {
            get => CalibrationModel.Notes;
        }

        public DeviceDataModelComparisonReport CompatibilityReport
        {
            get => CalibrationModel.CompatibilityReport;
        }

        public CalibrationImportAnalysis ImportAnalysis { get; private set; }

        public DeviceDataModel ImportTargetModel
        {
            get => ApplicationModel.DeviceDataModel;
        }

        public DeviceDataModel ImportSourceModel
        {
            get => SourceCalibrationModel;
        }

        public string CalibrationSourceName
        {
            get => Source.Name;
        }

        public Comms.DeviceStatus DeviceStatus
        {
            get => ApplicationModel.DeviceStatus;
        }

        public DeviceDataInformationModel CalibrationVersionInformation
        {
            get => CalibrationLoadResult.VersionInformation;
        }

        private CalibrationImportReviewService ImportReviewService { get; } = new CalibrationImportReviewService();

        public LoadCalibrationModel(IApplicationModel applicationModel, ISource source)
        {
            ApplicationModel = applicationModel ?? throw new ArgumentNullException("Application model is null");
            Source = source ?? throw new ArgumentNullException("Calibration source is null");
        }

        public void LoadCalibration()
        {
            CalibrationLoadResult = ApplicationModel.DEFFileManager.LoadCalibrationDataModel(Source);
            // The reference is copied before any review replaces CalibrationLoadResult.
            SourceCalibrationModel = CalibrationModel;
            if (CalibrationModel != null)
            {
                ProcessCompatibilityReport(CalibrationModel);
            }
        }

        private void ProcessCompatibilityReport(DeviceDataModel deviceDataModel)
        {
            // The report is recreated on every call.
            deviceDataModel.CompatibilityReport = new DeviceDataModelComparisonReport();
            if (ApplicationModel.DeviceDataModel != null)
            {
                // ImportAnalysis is only built here, so it stays null when the application has no
                // device model. Its third argument is passed as null.
                ImportAnalysis = ImportReviewService.Analyse(ApplicationModel.DeviceDataModel, deviceDataModel, null);
                deviceDataModel.CompatibilityReport.SetCompatibility(true, null);
                return;
            }

            // Without a device model, compatibility is set to true. If that call throws, the error
            // is logged and compatibility is set to false instead.
            try
            {
                deviceDataModel.CompatibilityReport.SetCompatibility(true, null);
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:Error in merging DEF file with calibration file XML. Exception:{2}{3}", nameof(ApplicationModel), nameof(ProcessCompatibilityReport), Environment.NewLine, e.ToString());
                deviceDataModel.CompatibilityReport.SetCompatibility(false, null);
            }
        }

        public void RemoveDataModel(DataModel dataModel)
        {
            // This acts on the current model, which is the reviewed one after ApplyImportReview.
            CalibrationModel.RemoveEntity(dataModel);
        }

        public void ApplyImportReview(CalibrationImportAnalysis analysis)
        {
            // The call returns silently, changing nothing, if there is no analysis, no device
            // model or no loaded source.
            if (analysis == null || ApplicationModel.DeviceDataModel == null || SourceCalibrationModel == null)
            {
                return;
            }

            // A model for the device's version information is fetched from the file manager. It is
            // passed, together with the live device model and the original source, to build the
            // reviewed target.
            DeviceDataModel reservedTargetModel = ApplicationModel.DEFFileManager.GetDeviceDataModel(ApplicationModel.DeviceDataModel.VersionInformation);
            DeviceDataModel reviewedModel = ImportReviewService.BuildReviewedTargetModel(reservedTargetModel, ApplicationModel.DeviceDataModel, SourceCalibrationModel, analysis.Candidates);
            if (reviewedModel != null)
            {
                // Only candidates both selected and importable count. Tables are kept by the ids
                // under the lookup's true key and drivers by those under false, since a table and
                // a driver can share an id.
                ILookup<bool, ushort> approvedIds = analysis.Candidates.Where(c => c.Selected && c.Importable).ToLookup(c => c.Kind == CalibrationImportCandidateKind.Table, c => c.TargetModelId);
                // The loops walk copied lists while RemoveEntity removes entries. For example,
                // with table 5 approved and no approved driver candidates, table 5 stays but a
                // driver with id 5 is removed.
                foreach (TableModel table in reviewedModel.AllTables.Values.ToList())
                {
                    if (!approvedIds[true].Contains(table.Id))
                    {
                        reviewedModel.RemoveEntity(table);
                    }
                }
                foreach (DriverModel driver in reviewedModel.AllDrivers.Values.ToList())
                {
                    if (!approvedIds[false].Contains(driver.Id))
                    {
                        reviewedModel.RemoveEntity(driver);
                    }
                }

                // After this, CalibrationModel, DataModels, CalibrationNotes and LoadOnDevice all
                // use the reviewed model. If reviewedModel is null, the previous result is kept.
                CalibrationLoadResult = new CalibrationLoadResult(reviewedModel.VersionInformation, reviewedModel);
                // Through CalibrationModel, this report is attached to the reviewed model.
                CalibrationModel.CompatibilityReport = new DeviceDataModelComparisonReport(true);
            }
        }

        public void LoadOnDevice()
        {
            // This sends the reviewed model if a review was applied, otherwise the model as
            // loaded.
            ApplicationModel.LoadCalibrationDataModel(CalibrationModel);
        }

        public void SwitchOffline()
        {
            ApplicationModel.ProtocolService.Offline();
        }

        #endregion

        #region Fields

        /// <summary>
        /// One static logger is shared by all instances and taken from the "Core" entry of the
        /// repository.
        /// </summary>
        private static ILogger Logger = LogRepository.Instance["Core"];

        #endregion
    }
}
