/*
 * Holds the connected device's information and the selected firmware image's information, and
 * keeps a compatibility report up to date for them. The report is recomputed when either side is
 * set, or when any property of the expert-mode singleton changes, since its ignore-check flag
 * affects the outcome. Dispose detaches both subscriptions and clears the three properties.
 */
using FENLAVIK.Models;
using FENLAVIK.Models.App;
using FENLAVIK.Util.ComponentModel;
using System;

namespace FENLAVIK.UI.Model.Tools
{
    public class FirmwareUpdateModel : BindableBase, IFirmwareUpdateModel, INotifyPropertyValueChanged, IDisposable
    {
        private DeviceDataInformationModel currentModelInformation;
        public DeviceDataInformationModel CurrentModelInformation
        {
            get { return currentModelInformation; }
            set { SetProperty(ref currentModelInformation, value); }
        }
        private DeviceDataInformationModel targetModelInformation;
        public DeviceDataInformationModel TargetModelInformation
        {
            get { return targetModelInformation; }
            set { SetProperty(ref targetModelInformation, value); }
        }

        private FirmwareUpdateCompatibilityReport compatibilityReport;
        public FirmwareUpdateCompatibilityReport CompatibilityReport
        {
            get { return compatibilityReport;  }
            private set { SetProperty(ref compatibilityReport, value); }
        }

        public FirmwareUpdateModel(DeviceDataInformationModel current)
        {
            // Both handlers are attached before the current device is assigned, so the change
            // raised by that assignment reaches the handler and produces the first report.
            ExpertModeModel.GetInstance().PropertyChanged += ExpertModeModel_PropertyChanged;
            this.PropertyChanged += FirmwareUpdateModel_PropertyChanged;
            this.CurrentModelInformation = current;
        }

        private void ExpertModeModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Reacts to any expert-mode property change, not only to the ignore-check flag.
            CompatibilityReport = FirmwareUpdateCompatibilityReport.GetCompatibilityReport(TargetModelInformation, CurrentModelInformation, ExpertModeModel.GetInstance().FWUpdateIgnoreCheck);
        }

        private void FirmwareUpdateModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Only the two input properties trigger a recompute. The CompatibilityReport change
            // raised by the assignment here falls through, so it does not loop.
            if (e.PropertyName.Equals("CurrentModelInformation"))
            {
                CompatibilityReport = FirmwareUpdateCompatibilityReport.GetCompatibilityReport(TargetModelInformation, CurrentModelInformation, ExpertModeModel.GetInstance().FWUpdateIgnoreCheck);
            }
            else if(e.PropertyName.Equals("TargetModelInformation"))
            {
                CompatibilityReport = FirmwareUpdateCompatibilityReport.GetCompatibilityReport(TargetModelInformation, CurrentModelInformation, ExpertModeModel.GetInstance().FWUpdateIgnoreCheck);
            }
        }


        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The singleton holds a reference to this instance through the handler, so the
                    // handler must be removed for the instance to be released.
                    ExpertModeModel.GetInstance().PropertyChanged      -= ExpertModeModel_PropertyChanged;
                    // Detaching this model's own handler before nulling the properties stops those
                    // assignments from producing a new report.
                    this.PropertyChanged -= FirmwareUpdateModel_PropertyChanged;
                    CurrentModelInformation = null;
                    TargetModelInformation = null;
                    CompatibilityReport = null;
                }
                // Makes later Dispose calls no-ops.
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
