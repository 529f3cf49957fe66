using FENLAVIK.Comms;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.DataLink.Feedbacks;
using FENLAVIK.Models.Data.DataLink.Feedbacks.Constraints;
using FENLAVIK.UI.Model.Settings.Feedbacks;
using FENLAVIK.Util.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLAVIK.UI.Model.Main.StatusStrip
{
    /// <summary>
    /// <para><see cref="IDataLinkFeedbackModel"/> predicated on this model's <see cref="DataLinkModel"/>
    /// and possibly other <see cref="DataLinkModel"/>s, conditioned on a
    /// <see cref="PredicateDataLinkFeedbackModel"/> <see cref="Func"/> with this model as the argument.</para>
    /// 
    /// <para>Predicate feedback <see cref="Func"/>s may also make use of <see cref="GetDataLink(ushort)"/>
    /// to determine if a <see cref="DataLinkModel"/> corresponding to a
    /// <see cref="DataLinkModel.DataId"/> is available.</para>
    /// </summary>
    public class PredicateDataLinkFeedbackModel : BindableBase, IDataLinkFeedbackModel
    {
        private readonly IApplicationModel applicationModel;
        private readonly ushort primaryDataLinkId;
        private readonly ushort[] requiredDataLinkIds;
        private readonly Func<PredicateDataLinkFeedbackModel, bool> predicate;
        private readonly Warning activeWarning;
        private readonly AcknowledgementConstraint acknowledgementConstraint;

        private bool wasActive;  // initially false

        /// <summary>
        /// Gets this feedback model's <see cref="DataLinkKey"/>.
        /// </summary>
        public DataLinkKey DataKey
        {
            get => dataKey;
            private set => SetProperty(ref dataKey, value);
        }

        /// <summary>
        /// Gets the <see cref="DataLinkModel"/> associated to this <see cref="IDataLinkFeedbackModel"/>.
        /// </summary>
        public DataLinkModel DataLinkModel
        {
            get => dataLinkModel;
            private set => SetProperty(ref dataLinkModel, value);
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

        private DataLinkKey dataKey;
        private DataLinkModel dataLinkModel;
        private IFeedbacksSettingsModel settings;

        #endregion

        #endregion

        #region IDataLinkFeedbackModel

        /// <summary>
        /// Gets the text displayed on <see cref="Forms.MainForm"/>'s <see cref="System.Windows.Forms.StatusStrip"/>.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Gets the <see cref="string"/> tooltip displayed over this feedback's <see cref="UserControl"/>.
        /// </summary>
        public string ToolTip { get; private set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of this <see cref="PredicateDataLinkFeedbackModel"/> class
        /// with the <see cref="IApplicationModel"/>, using the given predicate to determine the warning state.
        /// </summary>
        /// <param name="applicationModel">the <see cref="IApplicationModel"/> responsible for this action.</param>
        /// <param name="primaryDataLinkId">the <see cref="DataLinkModel.DataId"/> associated with the <see cref="DataLinkModel"/>
        /// whose feedback state is being represented.</param>
        /// <param name="requiredDataLinkIds">the <see cref="DataLinkModel.DataId"/> of <see cref="DataLinkModel"/>s that must be
        /// available for this feedback not to be shown as <see cref="Feedback.INACTIVE"/>; plus the <paramref name="primaryDataLinkId"/>.</param>
        /// <param name="text">the text to be displayed on <see cref="Forms.MainForm"/>'s <see cref="System.Windows.Forms.StatusStrip"/>.</param>
        /// <param name="tooltip">the tooltip meant to be displayed over this feedback's UserControl.</param>
        /// <param name="predicate">a <see cref="Func"/> evaluated to determine if feedback is in warning state.</param>
        public PredicateDataLinkFeedbackModel(IApplicationModel applicationModel, ushort primaryDataLinkId,
            IEnumerable<ushort> requiredDataLinkIds, string text, string tooltip, Func<PredicateDataLinkFeedbackModel, bool> predicate)
        {
            this.applicationModel = applicationModel ?? throw new ArgumentNullException(nameof(applicationModel));
            this.primaryDataLinkId = primaryDataLinkId;
            // The primary id is always added and duplicates removed, so the availability check
            // covers the primary DataLink once even if the caller lists it or passes null. For
            // example, required ids {5, 7, 5} with primary 7 become {5, 7}.
            this.requiredDataLinkIds = requiredDataLinkIds?.Concat(new[] { primaryDataLinkId }).Distinct().ToArray()
                ?? new[] { primaryDataLinkId };
            // Argument checks run in field order, so a null applicationModel is reported before a
            // null predicate, text or tooltip.
            this.predicate = predicate ?? throw new ArgumentNullException(nameof(predicate));
            Text = text ?? throw new ArgumentNullException(nameof(text));
            ToolTip = tooltip ?? throw new ArgumentNullException(nameof(tooltip));
            DataKey = new DataLinkKey("DATA_ID_" + primaryDataLinkId);
            // The settings model is read once here and not refreshed when application settings
            // change, unless Settings is set again.
            Settings = applicationModel.SettingsModel.FeedbacksSettingsModel;
            acknowledgementConstraint = new AcknowledgementConstraint();
            activeWarning = new Warning { Flashing = true, Constraints = new Constraint[] { acknowledgementConstraint } };
            // Connection state is captured now and afterwards updated only from DeviceStatus
            // change notifications.
            DeviceConnected = applicationModel.DeviceStatus.Equals(DeviceStatus.CONNECTED);

            // The primary DataLink is resolved before subscribing, so it is set even if no
            // DeviceDataModel change is ever raised.
            RefreshDataLinks();
            applicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
        }

        /// <summary>
        /// Gets the <see cref="DataLinkModel"/> corresponding to the given <see cref="ushort"/> data ID.
        /// </summary>
        /// <param name="id">the <see cref="DataLinkModel.DataId"/> for which to retrieve.</param>
        /// <returns>the <see cref="DataLinkModel"/> corresponding to the given <paramref name="id"/>,
        /// or <c>null</c> if not available.</returns>
        public DataLinkModel GetDataLink(ushort id)
        {
            // This is exposed so predicates can look up extra DataLinks; it returns null whenever
            // no DeviceDataModel is loaded, so predicates should check for null on ids not listed
            // as required.
            return applicationModel.DeviceDataModel?.GetDataLink(id);
        }

        /// <summary>
        /// <para>Gets this <see cref="PredicateDataLinkFeedbackModel"/>'s current <see cref="Feedback"/> state.</para>
        /// 
        /// <para>This model returns a flashing <see cref="Warning"/> when the device is connected,
        /// every required <see cref="DataLinkModel"/>, including the one associated with the <see cref="primaryDataLinkId"/>,
        /// is available, and the <see cref="Func"/> predicate returns <c>true</c>
        /// with this model as the argument. If the predicate returns <c>false</c>, the model returns <see cref="Feedback.DEFAULT"/>.</para>
        /// </summary>
        /// <returns>a flashing <see cref="Warning"/> if warning state is true; <see cref="Feedback.DEFAULT"/>, if false;
        /// <see cref="Feedback.INACTIVE"/> when disconnected or a required <see cref="DataLinkModel"/> is unavailable.</returns>
        public Feedback GetFeedback()
        {
            // The predicate runs only after every required DataLink is present, so it can read
            // those DataLinks without null checks. A missing one gives INACTIVE and resets
            // wasActive, so the next activation needs a new acknowledgement.
            if (!DeviceConnected || !RequiredDataLinksAvailable())
            {
                wasActive = false;
                return Feedback.INACTIVE;
            }

            // The predicate receives this model and is invoked on every GetFeedback call; it
            // should be free of side effects because it runs each time the feedback is polled.
            if (predicate.Invoke(this))
            {
                // Acknowledgement is reset only when the warning becomes active after being
                // DEFAULT or INACTIVE, so an acknowledged warning stays acknowledged for the rest
                // of that activation.
                if (!wasActive)
                {
                    acknowledgementConstraint.Reset();
                }

                wasActive = true;
                // One shared Warning instance is returned, so acknowledgement made through
                // AcknowledgeFeedback persists across calls.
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
            // Without this the application model's event keeps this instance alive and still
            // invoking RefreshDataLinks.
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
            // Only the primary DataLink is cached; required DataLinks are looked up fresh on each
            // GetFeedback call, so they reflect the current DeviceDataModel.
            DataLinkModel = applicationModel.DeviceDataModel?.GetDataLink(primaryDataLinkId);
        }

        private bool RequiredDataLinksAvailable()
        {
            // Availability is checked in order and stops at the first missing id; with the primary
            // always included, an empty caller list still checks the primary.
            foreach (ushort id in requiredDataLinkIds)
            {
                if (GetDataLink(id) == null)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Constraint that is valid for every value and only tracks acknowledgement; Reset is
        /// called by the owner at each new activation.
        /// </summary>
        private class AcknowledgementConstraint : Constraint
        {
            public override bool IsValidFor(float value) => true;
            public override void Acknowledge() => Acknowledged = true;
            public void Reset() => Acknowledged = false;
        }
    }
}
