using System;
using FENLAVIK.Comms;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.DataLink.Feedbacks;
using FENLAVIK.Models.Data.DataLink.Feedbacks.Constraints;
using FENLAVIK.UI.Model.Settings.Feedbacks;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Main.StatusStrip
{
    /// <summary>
    /// <see cref="BindableBase"/> <see cref="IDataLinkFeedbackModel"/> with an underlying status
    /// warning DataLink, which when outside its configured thresholds will activate this model's flashing warning feedback.
    /// </summary>
    public class ConfiguredDataLinkWarningModel : BindableBase, IDataLinkFeedbackModel
    {
        private readonly IApplicationModel applicationModel;
        private readonly DataLinkWarningSetting warningSetting;
        private readonly ushort displayDataLinkId;
        private readonly Warning activeWarning;
        private readonly AcknowledgementConstraint acknowledgementConstraint;
        private DataLinkModel warningDataLinkModel;
        private bool wasActive;  // initially false

        /// <summary>
        /// Gets this model's <see cref="DataLinkKey"/> used to build display string.
        /// </summary>
        public DataLinkKey DataKey
        {
            get => dataKey;
            private set => SetProperty(ref this.dataKey, value);
        }

        /// <summary>
        /// <para>Gets the <see cref="DataLinkModel"/> bound to this <see cref="IDataLinkFeedbackModel"/>.</para>
        /// 
        /// <para>This is the DataLink corresponding to the Data ID given to this model's constructor, which
        /// will default to the warning DataLink if none is given.</para>
        /// </summary>
        public DataLinkModel DataLinkModel
        {
            get => dataLinkModel;
            private set => SetProperty(ref this.dataLinkModel, value);
        }

        #region BindableBase

        /// <summary>
        /// <c>true</c> if device is <see cref="DeviceStatus.CONNECTED"/> to the MHD; <c>false</c>, otherwise.
        /// </summary>
        public bool DeviceConnected
        {
            get => deviceConnected;
            private set => SetProperty(ref deviceConnected, value);
        }

        /// <summary>
        /// Gets this feedback model's internal <see cref="IFeedbacksSettingsModel"/>.
        /// </summary>
        public IFeedbacksSettingsModel Settings
        {
            get => settings;
            set => SetProperty(ref settings, value);
        }

        #region Boolean Fields

        private bool deviceConnected;

        #endregion

        #region Reference Fields

        private FENLAVIK.Models.Data.DataLink.DataLinkModel dataLinkModel;
        private DataLinkKey dataKey;
        private IFeedbacksSettingsModel settings;

        #endregion

        #endregion

        #region IDataLinkFeedbackModel

        /// <summary>
        /// Gets the text displayed on <see cref="Forms.MainForm"/>'s <see cref="System.Windows.Forms.StatusStrip"/>.
        /// </summary>
        public string Text
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the <see cref="string"/> tooltip displayed over this feedback's <see cref="UserControl"/>.
        /// </summary>
        public string ToolTip
        {
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// <para>Initializes a new instance of this <see cref="ConfiguredDataLinkWarningModel"/> class
        /// with the <see cref="IApplicationModel"/>, using feedback configurations from the given
        /// <see cref="DataLinkWarningSetting"/>.</para>
        /// 
        /// <para>Model will register itself on the <see cref="IApplicationModel"/>'s <see cref="BindableBase.PropertyChanged"/>.</para>
        /// </summary>
        /// <param name="applicationModel">the <see cref="IApplicationModel"/> responsible for this action.</param>
        /// <param name="warningSetting">the <see cref="DataLinkWarningSetting"/> this model will reflect.</param>
        /// <param name="displayDataLinkId">the <see cref="FENLAVIK.Models.Data.DataLink.DataLinkModel.DataId"/> to display,
        /// which should be the same as the given <see cref="DataLinkWarningSetting"/>'s
        /// <see cref="DataLinkWarningSetting.DataId"/>.</param>
        /// <param name="text">the text to be displayed on <see cref="Forms.MainForm"/>'s <see cref="System.Windows.Forms.StatusStrip"/>.</param>
        /// <param name="tooltip">the tooltip meant to be displayed over this feedback's UserControl.</param>
        /// <exception cref="ArgumentNullException">if <paramref name="applicationModel"/>, <paramref name="warningSetting"/>,
        /// <paramref name="text"/>, or <paramref name="tooltip"/> is <c>null</c></exception>
        public ConfiguredDataLinkWarningModel(IApplicationModel applicationModel, DataLinkWarningSetting warningSetting,
            ushort displayDataLinkId, string text, string tooltip)
        {
            this.applicationModel = applicationModel ?? throw new ArgumentNullException(nameof(applicationModel));
            this.warningSetting = warningSetting ?? throw new ArgumentNullException(nameof(warningSetting));
            this.displayDataLinkId = displayDataLinkId;
            Text = text ?? throw new ArgumentNullException(nameof(text));
            ToolTip = tooltip ?? throw new ArgumentNullException(nameof(tooltip));
            // The key is built from the setting's DataId, not from displayDataLinkId, so it names
            // the warning DataLink even when a different DataLink is displayed.
            DataKey = new DataLinkKey("DATA_ID_" + warningSetting.DataId);
            Settings = applicationModel.SettingsModel.FeedbacksSettingsModel;
            acknowledgementConstraint = new AcknowledgementConstraint();
            // The warning carries only the always-valid acknowledgement constraint, so its state
            // depends on acknowledgement alone; the threshold check happens in GetFeedback.
            activeWarning = new Warning { Flashing = true, Constraints = new Constraint[] { acknowledgementConstraint } };
            // Connection state is read once here and afterwards kept current only through
            // DeviceStatus change notifications.
            DeviceConnected = applicationModel.DeviceStatus.Equals(DeviceStatus.CONNECTED);

            // DataLinks are resolved before subscribing, so GetFeedback works before the first
            // DeviceDataModel change notification arrives.
            RefreshDataLinks();
            applicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
        }

        /// <summary>
        /// <para>Gets this <see cref="ConfiguredDataLinkWarningModel"/>'s current <see cref="Feedback"/> state.</para>
        /// 
        /// <para>This model returns a flashing <see cref="Warning"/> when the device is connected,
        /// the warning setting is enabled and has a threshold, the DataLink associated with the
        /// <see cref="DataLinkWarningSetting.DataId"/> is not <c>null</c>,
        /// and the warning DataLink's <see cref="DataLinkModel.Value"/> is outside of the range bounded by the
        /// warning DataLink's warning settings, as defined by this model's
        /// <see cref="DataLinkWarningSetting"/>; <see cref="Feedback.DEFAULT"/> when the value is within that range;
        /// <see cref="Feedback.INACTIVE"/>, otherwise.</para>
        /// </summary>
        /// <returns>a flashing <see cref="Warning"/>, when the value is outside the warning bounds;
        /// <see cref="Feedback.DEFAULT"/>, when within them; <see cref="Feedback.INACTIVE"/>, otherwise</returns>
        public Feedback GetFeedback()
        {
            // Missing prerequisites yield INACTIVE rather than DEFAULT, so a disconnected device
            // or absent DataLink is never shown as a healthy value. Clearing wasActive here means
            // the next out-of-range reading counts as a fresh activation and needs a new
            // acknowledgement.
            if (!DeviceConnected || !warningSetting.Enabled || !warningSetting.HasThreshold || warningDataLinkModel == null)
            {
                wasActive = false;
                return Feedback.INACTIVE;
            }

            float value = warningDataLinkModel.Value;
            // A bound counts only when it has a value, so a setting with just MinWarning or just
            // MaxWarning checks one side. The comparisons are strict: with MinWarning 10 and
            // MaxWarning 50, values 10 and 50 stay DEFAULT while 9.9 or 50.1 activate the warning.
            bool active = (warningSetting.MinWarning.HasValue && value < warningSetting.MinWarning.Value)
                || (warningSetting.MaxWarning.HasValue && value > warningSetting.MaxWarning.Value);

            if (active)
            {
                // Acknowledgement is cleared only on the transition from not active to active, so
                // an acknowledged warning stays acknowledged while the value remains outside the
                // bounds, and a later return to range followed by a new excursion flashes again.
                if (!wasActive)
                {
                    acknowledgementConstraint.Reset();
                }

                wasActive = true;
                // The same Warning instance is returned on every active call, so acknowledgement
                // state lives in this object and in acknowledgementConstraint rather than in a new
                // value each time.
                return activeWarning;
            }
            else
            {
                wasActive = false;
                return Feedback.DEFAULT;
            }
        }

        /// <summary>
        /// Acknowledge this indicator's feedback.
        /// </summary>
        public void AcknowledgeFeedback()
        {
            activeWarning.Acknowledge();
        }

        #region IDisposable

        /// <summary>
        /// Unregister this model from its <see cref="IApplicationModel"/>.
        /// </summary>
        public void Dispose()
        {
            // Dispose must be called to remove the handler; otherwise the application model keeps
            // this instance reachable and keeps refreshing it.
            applicationModel.PropertyChanged -= ApplicationModel_PropertyChanged;
        }

        #endregion

        #region BindableBase Methods

        private void ApplicationModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(IApplicationModel.DeviceDataModel)))
            {
                RefreshDataLinks();
            }
            else if (e.PropertyName.Equals(nameof(IApplicationModel.DeviceStatus)))
            {
                DeviceConnected = applicationModel.DeviceStatus.Equals(DeviceStatus.CONNECTED);
            }
        }

        private void RefreshDataLinks()
        {
            // Both lookups yield null while DeviceDataModel is null, which GetFeedback reports as
            // INACTIVE.
            warningDataLinkModel = applicationModel.DeviceDataModel?.GetDataLink(warningSetting.DataId);
            // If the display DataLink is unavailable, the warning DataLink is shown instead;
            // DataLinkModel is null only when both are missing.
            DataLinkModel = applicationModel.DeviceDataModel?.GetDataLink(displayDataLinkId) ?? warningDataLinkModel;
        }

        #endregion

        /// <summary>
        /// Constraint that accepts every value and exists only to hold acknowledgement state; Reset
        /// lets the owning model clear acknowledgement when a new activation begins.
        /// </summary>
        private class AcknowledgementConstraint : Constraint
        {
            public override bool IsValidFor(float value) => true;
            public override void Acknowledge() => Acknowledged = true;
            public void Reset() => Acknowledged = false;
        }
    }
}
