/*
 * Keeps a local copy of each value the status strip shows. The copies are seeded from the
 * application model and its autotune, logging and playback sub-models, then updated from their
 * change events through SetProperty. The frame counters are bumped by interlocked increments from
 * the protocol service's send and receive events and raise no change event. The calibration source
 * follows both DeviceDataModel changes and load-end events. Warning models are built from the
 * feedback settings and the current data model, and are swapped as a whole.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using FENLAVIK.IO;
using FENLAVIK.Models;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Model.Autotune;
using FENLAVIK.UI.Model.Logging.Pc;
using FENLAVIK.UI.Model.Settings.Feedbacks;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Main.StatusStrip
{
    /// <summary>
    /// Gathers what the status strip shows from the application model and its sub-models. The
    /// warning set is rebuilt when the feedback settings or the data model change; the
    /// controller disposes the models it replaces.
    /// </summary>
    public class MEStatusStripModel : BindableBase, IMEStatusStripModel
    {
        private readonly IApplicationModel applicationModel;
        /// <summary>
        /// Captured once at construction, so only this settings object's SettingsChanged triggers a
        /// rebuild.
        /// </summary>
        private readonly IFeedbacksSettings feedbacksSettings;
        /// <summary>
        /// Guards only the swap in RebuildDataLinkWarnings; DataLinkWarnings reads the field
        /// without it.
        /// </summary>
        private readonly object warningsLock = new object();

        /// <summary>
        /// Changed only by Interlocked.Increment and read through Volatile.Read, so counting and
        /// reading need no lock.
        /// </summary>
        private int rxCount;
        private int txCount;
        private bool autotuneStarted;
        private bool powerCycleRequired;
        private bool playbackModeStarted;
        private ISource calibrationSource;
        private PcLoggingStatus loggingStatus;
        /// <summary>
        /// Starts as an empty array, and CreateDataLinkWarnings always returns an array, so
        /// DataLinkWarnings is never null.
        /// </summary>
        private IEnumerable<IDataLinkFeedbackModel> dataLinkWarnings = new IDataLinkFeedbackModel[0];

        public IConnectionInfoModel ConnectionInfoModel { get; private set; }

        public IEnumerable<ITableMapSelectionModel> TableMapSelections { get; private set; }

        public IEnumerable<IDataLinkFeedbackModel> DataLinkWarnings => dataLinkWarnings;

        /// <summary>
        /// No PropertyChanged is raised when the counters move, so a view has to sample RxCount and
        /// TxCount.
        /// </summary>
        public int RxCount => Volatile.Read(ref rxCount);

        public int TxCount => Volatile.Read(ref txCount);

        public bool AutotuneStarted
        {
            get => autotuneStarted;
            private set => SetProperty(ref autotuneStarted, value);
        }

        public bool PowerCycleRequired
        {
            get => powerCycleRequired;
            private set => SetProperty(ref powerCycleRequired, value);
        }

        public bool PlaybackModeStarted
        {
            get => playbackModeStarted;
            private set => SetProperty(ref playbackModeStarted, value);
        }

        public ISource CalibrationSource
        {
            get => calibrationSource;
            private set => SetProperty(ref calibrationSource, value);
        }

        public PcLoggingStatus LoggingStatus
        {
            get => loggingStatus;
            private set => SetProperty(ref loggingStatus, value);
        }

        public MEStatusStripModel(IApplicationModel applicationModel)
        {
            this.applicationModel = applicationModel ?? throw new ArgumentNullException(nameof(applicationModel));

            ConnectionInfoModel = new ConnectionInfoModel(applicationModel);
            // Three fixed labels, one per map-selection key; each resolves its own link and tracks
            // the application model by itself.
            TableMapSelections = new ITableMapSelectionModel[]
            {
                new TableMapSelectionModel(applicationModel, DataLinkKey.SEL_MAP_INJ, "Inj: {0}", "Selected injection map"),
                new TableMapSelectionModel(applicationModel, DataLinkKey.SEL_MAP_IGN, "Ign: {0}", "Selected ignition map"),
                new TableMapSelectionModel(applicationModel, DataLinkKey.SEL_MAP_BOOST, "Boost: {0}", "Selected boost map")
            };

            // Fields are seeded directly, not through the private setters, so no PropertyChanged
            // fires during construction.
            powerCycleRequired = applicationModel.PowerCycleRequired;
            autotuneStarted = applicationModel.AutotuneModel.Started;
            // Playback mode is the inverse of the live status: LiveStatus false means
            // PlaybackModeStarted is true.
            playbackModeStarted = !applicationModel.PlaybackStripModel.LiveStatus;
            loggingStatus = applicationModel.PcLoggingModel.LoggingStatus;
            calibrationSource = applicationModel.DeviceDataModel?.CalibrationSource;

            // Must be assigned before CreateDataLinkWarnings, which reads its DataLinkWarnings
            // list.
            feedbacksSettings = applicationModel.SettingsModel.FeedbacksSettingsModel.Settings;
            dataLinkWarnings = CreateDataLinkWarnings();

            // Subscriptions follow the seeding above, so a change raised between those reads and
            // these lines is not seen.
            applicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
            applicationModel.AutotuneModel.PropertyChanged += AutotuneModel_PropertyChanged;
            applicationModel.PcLoggingModel.PropertyChanged += PcLoggingModel_PropertyChanged;
            applicationModel.PlaybackStripModel.LiveStatusChanged += PlaybackStripModel_LiveStatusChanged;
            applicationModel.ProtocolService.MessageFrameReceived += (sender, frame) => Interlocked.Increment(ref rxCount);
            applicationModel.ProtocolService.MessageFrameSent += (sender, frame) => Interlocked.Increment(ref txCount);
            // A calibration loaded onto the same data model does not change DeviceDataModel, so
            // its source is taken from the load events as well.
            applicationModel.ProtocolService.CalibrationLoadEnded += ProtocolService_LoadEnded;
            applicationModel.ProtocolService.DataModelLoadEnded += ProtocolService_LoadEnded;
            feedbacksSettings.SettingsChanged += FeedbacksSettings_SettingsChanged;
        }

        private void ApplicationModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(IApplicationModel.PowerCycleRequired)))
            {
                PowerCycleRequired = applicationModel.PowerCycleRequired;
            }
            else if (e.PropertyName.Equals(nameof(IApplicationModel.DeviceDataModel)))
            {
                // A new data model changes both the calibration source and which data links exist,
                // so the warnings are rebuilt against it.
                CalibrationSource = applicationModel.DeviceDataModel?.CalibrationSource;
                RebuildDataLinkWarnings();
            }
        }

        private void AutotuneModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(IAutotuneModel.Started)))
            {
                AutotuneStarted = applicationModel.AutotuneModel.Started;
            }
        }

        private void PcLoggingModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(IPcLoggingModel.LoggingStatus)))
            {
                LoggingStatus = applicationModel.PcLoggingModel.LoggingStatus;
            }
        }

        private void PlaybackStripModel_LiveStatusChanged(object sender, bool live)
        {
            PlaybackModeStarted = !live;
        }

        private void ProtocolService_LoadEnded(object sender, Tuple<int, DeviceDataModel> e)
        {
            // Item1 is not used; a null tuple or a null data model sets the source to null.
            CalibrationSource = e?.Item2?.CalibrationSource;
        }

        private void FeedbacksSettings_SettingsChanged(object sender, EventArgs e)
        {
            RebuildDataLinkWarnings();
        }

        /// <summary>
        /// The swap is locked but the change is raised outside the lock, because the controller
        /// rebuilds its labels on the UI thread from that event.
        /// </summary>
        private void RebuildDataLinkWarnings()
        {
            IEnumerable<IDataLinkFeedbackModel> oldWarnings;
            IEnumerable<IDataLinkFeedbackModel> newWarnings;
            lock (warningsLock)
            {
                // Read inside the lock so the pair handed to the event matches exactly what was
                // replaced.
                oldWarnings = dataLinkWarnings;
                // Built while the lock is held, so two rebuilds cannot interleave their swaps.
                newWarnings = CreateDataLinkWarnings();
                dataLinkWarnings = newWarnings;
            }

            OnPropertyChanged(this, nameof(DataLinkWarnings), oldWarnings, newWarnings);
        }

        /// <summary>
        /// The injectors-maxed warning when the data model has that link, then one warning per
        /// enabled setting with a threshold, by DataId.
        /// </summary>
        private IDataLinkFeedbackModel[] CreateDataLinkWarnings()
        {
            var warnings = new List<IDataLinkFeedbackModel>();

            // Null when there is no data model or it has no INJ_MAX_DUTY_CNT link; then this
            // warning is left out.
            DataLinkModel injectorsMaxDuty = applicationModel.DeviceDataModel?.GetDataLinkModelForSource(DataLinkKey.INJ_MAX_DUTY_CNT);
            if (injectorsMaxDuty != null)
            {
                // Any count above zero means the injectors were driven past their maximum duty.
                warnings.Add(new PredicateDataLinkFeedbackModel(applicationModel, injectorsMaxDuty.Id, null,
                    "Injectors Maxed", "The injectors are being driven above the specified maximum duty",
                    model => model.DataLinkModel.Value > 0));
            }

            // Disabled settings and those without a threshold get no warning; ordering by DataId
            // keeps the label order the same across rebuilds.
            foreach (DataLinkWarningSetting setting in feedbacksSettings.DataLinkWarnings
                .Where(s => s.Enabled && s.HasThreshold)
                .OrderBy(s => s.DataId))
            {
                // Null without a data model or when the device lacks this id; the warning is still
                // created, with the stored name and unit.
                DataLinkModel dataLink = applicationModel.DeviceDataModel?.GetDataLink(setting.DataId);
                string name = GetName(dataLink, setting);
                // Example: a device unit "V" wins over a stored "Volts"; a blank device unit falls
                // back to the stored one.
                string unit = string.IsNullOrWhiteSpace(dataLink?.MeasureUnit) ? setting.Unit : dataLink.MeasureUnit;
                warnings.Add(new ConfiguredDataLinkWarningModel(applicationModel, setting, setting.DataId, name, GetToolTip(name, unit, setting)));
            }

            return warnings.ToArray();
        }

        /// <summary>
        /// The device's name for the link wins over the stored one; "DataID 14" when neither is
        /// known.
        /// </summary>
        private static string GetName(DataLinkModel dataLink, DataLinkWarningSetting setting)
        {
            // Whitespace-only names count as missing at each step.
            string name = dataLink?.Name;
            if (string.IsNullOrWhiteSpace(name))
            {
                name = setting.Name;
            }

            return string.IsNullOrWhiteSpace(name) ? "DataID " + setting.DataId : name;
        }

        /// <summary>
        /// For example "Battery Voltage warning: below 11.5 V or above 15.5 V".
        /// </summary>
        private static string GetToolTip(string name, string unit, DataLinkWarningSetting setting)
        {
            // A blank unit adds nothing; otherwise a space separates it from the number, as in
            // "105 °C".
            unit = string.IsNullOrWhiteSpace(unit) ? string.Empty : " " + unit;
            var bounds = new List<string>();
            if (setting.MinWarning.HasValue)
            {
                // "0.###" drops trailing zeros and rounds past three decimals: 85 gives "85",
                // 1.23456 gives "1.235"; the current culture picks the decimal separator.
                bounds.Add("below " + setting.MinWarning.Value.ToString("0.###", CultureInfo.CurrentCulture) + unit);
            }
            if (setting.MaxWarning.HasValue)
            {
                bounds.Add("above " + setting.MaxWarning.Value.ToString("0.###", CultureInfo.CurrentCulture) + unit);
            }

            // Example: name "Coolant temperature", unit "°C" and only MaxWarning 105 give "Coolant
            // temperature warning: above 105 °C".
            return name + " warning: " + string.Join(" or ", bounds);
        }
    }
}
