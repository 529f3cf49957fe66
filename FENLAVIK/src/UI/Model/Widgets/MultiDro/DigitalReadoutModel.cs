/*
 * Presents one DataLink of a DigitalReadoutWidget as a readout tile: name, formatted value with
 * unit, warning flag, colors, and a short rolling trace. The constructor subscribes to the link,
 * the warning settings, the measurement-unit provider, device status and application settings.
 * Each handler ends in RefreshDisplayedValue or a narrower update. The base class delivers
 * data-model switches and value changes through the overridden On… hooks. Warning limits are kept
 * as values converted by the provider's GetValue and compared as parsed display labels. The trace
 * list is pruned to ten seconds on every add and read, and is emptied on disconnect, on a
 * data-model switch, or when the trace setting is turned off.
 */
using System.Drawing;
using FENLAVIK.Comms;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Properties;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Providers;
using FENLAVIK.UI.Providers.Dro;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Log;
using FENLAVIK.Xml.Model.Layout.V2.General;
using FENLAVIK.Xml.Model.Layout.V2.General.Warnings;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Widgets.MultiDro
{
    public class DigitalReadoutModel : DataModelWidgetModel<DataLinkModel, DigitalReadoutWidget>, IDigitalReadoutModel
    {
        /// <summary>
        /// Width of the rolling trace window in seconds, used as the prune cutoff.
        /// </summary>
        private const double RollingTraceSeconds = 10.0;
        /// <summary>
        /// Set only in UpdateConnectionForeColor. While false, no trace samples are recorded.
        /// </summary>
        private bool isConnected = false;

        /// <summary>
        /// Each read prunes and returns a fresh array, so callers never hold the live list.
        /// </summary>
        public IReadOnlyList<DigitalReadoutHistorySample> RollingTraceHistory
        {
            get
            {
                return GetRollingTraceSnapshot();
            }
        }
        public event EventHandler<IReadOnlyList<DigitalReadoutHistorySample>> RollingTraceHistoryChanged;
        private readonly List<DigitalReadoutHistorySample> rollingTraceHistory = new List<DigitalReadoutHistorySample>();
        /// <summary>
        /// Starts from the saved setting and is updated in Settings_PropertyChanged.
        /// </summary>
        private volatile bool rollingTraceEnabled = FENLAVIK.Properties.Settings.Default.DigitalReadoutRollingTraceVisible;

        private bool _hasWarning;
        public bool HasWarning
        {
            get { return _hasWarning; }
            private set
            {
                // Like the other display properties, this raises its event only when the value
                // actually differs. Repeated refreshes with unchanged text or colors cause no
                // event traffic.
                if (value != _hasWarning)
                {
                    _hasWarning = value;
                    this.InvokeSafe(HasWarningChanged, this, _hasWarning);
                }
            }
        }
        public event EventHandler<bool> HasWarningChanged;

        private Color _backColor;
        public Color BackColor
        {
            get { return _backColor; }
            private set
            {
                if (value != _backColor)
                {
                    _backColor = value;
                    this.InvokeSafe(BackColorChanged, this, _backColor);
                }
            }
        }
        public event EventHandler<Color> BackColorChanged;

        private Color _foreColor;
        public Color ForeColor
        {
            get { return _foreColor; }
            private set
            {
                if (value != _foreColor)
                {
                    _foreColor = value;
                    this.InvokeSafe(ForeColorChanged, this, _foreColor);
                }
            }
        }
        public event EventHandler<Color> ForeColorChanged;

        private string _value;
        public string Value
        {
            get { return _value; }
            private set
            {
                if (value != _value)
                {
                    _value = value;
                    this.InvokeSafe(ValueChanged, this, _value);
                }
            }
        }
        public event EventHandler<string> ValueChanged;

        private string _name;
        public string Name
        {
            get { return _name; }
            private set
            {
                if (value != _name)
                {
                    _name = value;
                    this.InvokeSafe(NameChanged, this, _name);
                }
            }
        }
        public event EventHandler<string> NameChanged;
        private DataLink DataLink { get; set; }
        private ISettings Settings { get; set; }
        private IValueWarning ValueWarning { get; set; }
        private IDataProvider MeasurementUnitDataProvider { get; set; }
        /// <summary>
        /// Placeholder text shown until a data model supplies a value.
        /// </summary>
        private readonly String UnknownValue = "###";
        private readonly String UnknownName = "???";
        private bool disposedValue;

        /// <summary>
        /// The list field is initialized before this body runs, so the clear inside
        /// UpdateConnectionForeColor meets an empty list and returns early. HasWarning = false
        /// raises nothing, because the field already holds false.
        /// </summary>
        public DigitalReadoutModel(IApplicationModel applicationModel, DigitalReadoutWidget digitalReadoutWidget, ISettings settings, int index) : base(applicationModel)
        {
            UpdateConnectionForeColor(ApplicationModel.DeviceStatus);
            BackColor = Theme.DigitalReadOutBackColor;
            HasWarning = false;
            Name = UnknownName;
            Value = UnknownValue;

            DataLink = digitalReadoutWidget.DataLinks[index];
            DataLink.PropertyChanged += DataLink_PropertyChanged;
            Settings = settings;
            Settings.WarningChanged += Settings_WarningChanged;
            // This may return null when the link has no warning; every warning check treats null
            // as no limits.
            ValueWarning = Settings.GetWarning(DataLink.Id);
            MeasurementUnitDataProvider = new DigitalReadoutDataProvider(ApplicationModel, DataLink);
            MeasurementUnitDataProvider.PropertyChanged += MeasurementUnitDataProvider_PropertyChanged;
            ApplicationModel.ProtocolService.DeviceStatusChanged += ProtocolService_DeviceStatusChanged;
            FENLAVIK.Properties.Settings.Default.PropertyChanged += Settings_PropertyChanged;
        }

        public ushort GetId()
        {
            return DataLink.Id;
        }

        /// <summary>
        /// Converts the stored upper limit into display units by parsing the provider's label. It
        /// returns null when there is no warning, no upper limit, or the label does not parse as a
        /// float.
        /// </summary>
        public float? GetMaxWarning()
        {
            float? maxWarning = null;
            if(ValueWarning != null)
            {
                if(ValueWarning.MaxWarning.HasValue)
                {
                    float _maxWarning;
                    if(float.TryParse(MeasurementUnitDataProvider.GetLabel(ValueWarning.MaxWarning.Value), out _maxWarning))
                    {
                        maxWarning = _maxWarning;
                    }
                }
            }
            return maxWarning;
        }

        public float? GetMinWarning()
        {
            float? minWarning = null;
            if (ValueWarning != null)
            {
                if (ValueWarning.MinWarning.HasValue)
                {
                    float _minWarning;
                    if (float.TryParse(MeasurementUnitDataProvider.GetLabel(ValueWarning.MinWarning.Value), out _minWarning))
                    {
                        minWarning = _minWarning;
                    }
                }
            }
            return minWarning;
        }

        /// <summary>
        /// Negative counts are ignored. A DecimalPlaces change on the link is handled in
        /// DataLink_PropertyChanged, which reformats the value.
        /// </summary>
        public void SetDecimalPlaces(int decimalPlaces)
        {
            if (decimalPlaces >= 0)
                DataLink.DecimalPlaces = decimalPlaces;
        }

        /// <summary>
        /// In lambda mode, a channel that FuelRatioDisplayService treats as AFR-like shows the
        /// service's formatted AFR unit instead of its own unit. For example, value text "101.3"
        /// with abbreviation "kPa" gives "101.3 kPa", and an empty unit leaves just "101.3".
        /// </summary>
        private string GetLabel()
        {
            var label = MeasurementUnitDataProvider.MeasurementUnit.Abbreviation();

            if (FuelRatioDisplayService.IsLambdaMode && FuelRatioDisplayService.IsAfrLike(DataModel))
            {
                label = FuelRatioDisplayService.FormatUnitLabel("AFR");
            }

            var value = MeasurementUnitDataProvider.GetLabel(DataModel.Value);
            return string.IsNullOrWhiteSpace(label) ? value : $"{value} {label}";
        }

        /// <summary>
        /// Limits arrive in display units and are converted with GetValue before being stored,
        /// which is the inverse path of GetMinWarning and GetMaxWarning. A null limit stays null.
        /// </summary>
        public IValueWarning ChangeWarning(ushort id, float? minWarning, float? maxWarning)
        {
            if (minWarning.HasValue)
            {
                minWarning = MeasurementUnitDataProvider.GetValue(minWarning.Value);
            }

            if (maxWarning.HasValue)
            {
                maxWarning = MeasurementUnitDataProvider.GetValue(maxWarning.Value);
            }

            return Settings.ChangeWarning(id, minWarning, maxWarning);
        }

        private void Settings_WarningChanged(object sender, Tuple<ushort, IValueWarning> e)
        {
            // The settings event covers every channel, so only changes for this link's Id are
            // taken.
            if (e.Item1 == DataLink.Id)
            {
                ValueWarning = e.Item2;
            }
        }

        /// <summary>
        /// The value and the limits are both turned into display labels and parsed, so the
        /// comparison uses the same units and rounding the user sees. Comparisons are strict: with
        /// a maximum of 100, a value of 100 gives no warning and 101 does. If the value label does
        /// not parse, the result is false.
        /// </summary>
        private bool CheckWarning()
        {
            var result = false;
            if(ValueWarning != null && DataModel != null)
            {
                var valueArg = 0.0f;
                var minWarning = 0.0f;
                var maxWarning = 0.0f;

                if (float.TryParse(MeasurementUnitDataProvider.GetLabel(DataModel.Value), out valueArg))
                {
                    if(ValueWarning.MaxWarning.HasValue)
                    {
                        if (float.TryParse(MeasurementUnitDataProvider.GetLabel(ValueWarning.MaxWarning.Value), out maxWarning))
                        {
                            result |= (maxWarning < valueArg);
                        }
                    }

                    if (ValueWarning.MinWarning.HasValue)
                    {
                        if (float.TryParse(MeasurementUnitDataProvider.GetLabel(ValueWarning.MinWarning.Value), out minWarning))
                        {
                            result |= (minWarning > valueArg);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The old channel's samples are removed before the switch, so the trace never mixes two
        /// data links.
        /// </summary>
        protected override void OnDataModelChanging(DataLinkModel dataModel)
        {
            ClearRollingTraceHistory();
            base.OnDataModelChanging(dataModel);
        }

        protected override void OnDataModelChanged(DataLinkModel dataModel)
        {
            // The base runs first so DataModel already refers to the new model when the display is
            // refreshed.
            base.OnDataModelChanged(dataModel);
            if (DataModel != null)
            {
                RefreshDisplayedValue();
            }
        }

        protected override void OnDataModelPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            base.OnDataModelPropertyChanged(sender, e);
            // Only Value changes update the readout and the trace; the name is refreshed
            // elsewhere.
            if (e.PropertyName.Equals("Value"))
            {
                Value = GetLabel();
                HasWarning = CheckWarning();
                AddRollingTraceSample(DataModel.Value);
            }
        }

        private void MeasurementUnitDataProvider_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals("MeasurementUnit"))
            {
                RefreshDisplayedValue();
            }
        }

        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Fuel-ratio settings can change both the name and the unit label, so a full refresh
            // is done, and the trace check is skipped.
            if (FuelRatioDisplayService.IsFuelRatioSetting(e.PropertyName))
            {
                RefreshDisplayedValue();
                return;
            }

            if (e.PropertyName.Equals("DigitalReadoutRollingTraceVisible"))
            {
                rollingTraceEnabled = FENLAVIK.Properties.Settings.Default.DigitalReadoutRollingTraceVisible;
                // Turning the trace off discards the collected samples. Turning it back on starts
                // from empty.
                if (!rollingTraceEnabled)
                {
                    ClearRollingTraceHistory();
                }
            }
        }

        private bool RollingTraceEnabled
        {
            get
            {
                return rollingTraceEnabled;
            }
        }

        /// <summary>
        /// Recomputes name, value text and warning together. It does nothing until a data model is
        /// bound.
        /// </summary>
        private void RefreshDisplayedValue()
        {
            if (DataModel == null)
                return;

            Name = FuelRatioDisplayService.FormatDataLinkName(DataModel);
            Value = GetLabel();
            HasWarning = CheckWarning();
        }

        private void DataLink_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals("DecimalPlaces") && DataModel != null)
            {
                Value = GetLabel();
                // The warning is rechecked because CheckWarning compares rounded labels, which
                // depend on DecimalPlaces.
                HasWarning = CheckWarning();
            }
        }

        private void ProtocolService_DeviceStatusChanged(object sender, DeviceStatus e)
        {
            UpdateConnectionForeColor(e);
        }

        private void UpdateConnectionForeColor(DeviceStatus deviceStatus)
        {
            // A null status counts as disconnected.
            isConnected = deviceStatus != null &&
                deviceStatus.DeviceCommsStatus == DeviceCommsStatus.CONNECTED;

            ForeColor = isConnected ? Theme.DigitalReadOutForeOnlineColor : Theme.DigitalReadOutForeOfflineColor;
            if (!isConnected)
            {
                // Samples from before a disconnect are dropped, so a trace never spans a gap in
                // the connection.
                ClearRollingTraceHistory();
            }
        }

        private void AddRollingTraceSample(float value)
        {
            // NaN and infinite values are skipped so the trace holds only plottable numbers.
            if (!RollingTraceEnabled ||
                !isConnected ||
                DataModel == null ||
                float.IsNaN(value) ||
                float.IsInfinity(value))
            {
                return;
            }

            var now = DateTime.UtcNow;

            // Pruning right after the add keeps the list bounded by time rather than by count.
            // Listeners receive a copied snapshot.
            rollingTraceHistory.Add(new DigitalReadoutHistorySample(now, value));
            PruneRollingTraceHistory(now);
            this.InvokeSafe(RollingTraceHistoryChanged, this, GetRollingTraceSnapshot());
        }

        private void ClearRollingTraceHistory()
        {
            // The early return avoids raising a change event when there was nothing to clear.
            if (rollingTraceHistory.Count == 0)
                return;

            rollingTraceHistory.Clear();
            this.InvokeSafe(RollingTraceHistoryChanged, this, GetRollingTraceSnapshot());
        }

        private void PruneRollingTraceHistory(DateTime now)
        {
            // For example, with now at t = 25 s, samples stamped before t = 15 s are removed, and
            // one stamped exactly at 15 s stays.
            var cutoff = now.AddSeconds(-RollingTraceSeconds);

            rollingTraceHistory.RemoveAll(sample => sample.TimestampUtc < cutoff);
        }

        private IReadOnlyList<DigitalReadoutHistorySample> GetRollingTraceSnapshot()
        {
            PruneRollingTraceHistory(DateTime.UtcNow);
            return rollingTraceHistory.ToArray();
        }

        /// <summary>
        /// The widget argument is ignored; this readout always reports its own DataLink.
        /// </summary>
        public override DataId GetDataId(Widget widget)
        {
            return DataLink;
        }

        #region IDisposable Support
        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The handlers attached in the constructor are detached and the unit provider
                    // is disposed only once. base.Dispose runs on every call.
                    MeasurementUnitDataProvider.PropertyChanged -= MeasurementUnitDataProvider_PropertyChanged;
                    DataLink.PropertyChanged -= DataLink_PropertyChanged;
                    ApplicationModel.ProtocolService.DeviceStatusChanged -= ProtocolService_DeviceStatusChanged;
                    FENLAVIK.Properties.Settings.Default.PropertyChanged -= Settings_PropertyChanged;

                    MeasurementUnitDataProvider.Dispose();
                }

                disposedValue = true;
            }
            base.Dispose(disposing);
        }
        #endregion

        protected static ILogger Logger = LogRepository.Instance["Core"];
    }

    /// <summary>
    /// One timestamped value in the rolling trace. TimestampUtc is compared against the prune
    /// cutoff.
    /// </summary>
    public class DigitalReadoutHistorySample
    {
        public DateTime TimestampUtc { get; private set; }
        public float Value { get; private set; }

        public DigitalReadoutHistorySample(DateTime timestampUtc, float value)
        {
            TimestampUtc = timestampUtc;
            Value = value;
        }
    }
}
