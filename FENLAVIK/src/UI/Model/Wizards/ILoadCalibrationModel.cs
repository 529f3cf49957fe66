/*
 * Model behind the calibration load wizards. It is a tree view model with change notification. It
 * exposes the loaded data models, notes, device status and compatibility report. For an import, it
 * also exposes the source and target device models and the import analysis. Callers act on it
 * through remove, load, load-on-device and switch-offline calls.
 */
using FENLAVIK.Comms;
using FENLAVIK.Models.Calibrations;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Reports;
using FENLAVIK.UI.Model.TreeView;
using FENLAVIK.UI.Model.Wizards.CalibrationImport;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Wizards
{
    /// <summary>
    /// Model for the load calibration wizards.
    /// </summary>
    public interface ILoadCalibrationModel : ITreeViewModel, INotifyPropertyValueChanged
	{
		DataModel[] DataModels { get; }
		CalibrationNotes CalibrationNotes { get; }
		DeviceStatus DeviceStatus { get; }
		bool ECUDataModelLoaded { get; }
		DeviceDataModelComparisonReport CompatibilityReport { get; }
		CalibrationImportAnalysis ImportAnalysis { get; }
		Models.DeviceDataModel ImportTargetModel { get; }
		Models.DeviceDataModel ImportSourceModel { get; }
		string CalibrationSourceName { get; }
		Models.DeviceDataInformationModel CalibrationVersionInformation { get; }

		void RemoveDataModel(DataModel model);
		/// <summary>
		/// Takes an analysis of the same type that ImportAnalysis exposes and applies its reviewed
		/// choices.
		/// </summary>
		void ApplyImportReview(CalibrationImportAnalysis analysis);

		void LoadCalibration();

		void LoadOnDevice();

		void SwitchOffline();
	}
}
