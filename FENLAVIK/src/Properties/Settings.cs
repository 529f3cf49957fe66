/*
 * Gives typed access to per-user settings on top of the .NET ApplicationSettingsBase store. Each
 * property gives its default as text in DefaultSettingValue, which the store converts to the
 * property's type when no saved value exists. Each property reads or writes the store's indexer
 * under its own name, and one shared instance, Default, is exposed for use. Save first writes
 * every setting back onto itself, then hands the write to the base store inside a static lock. The
 * four unit settings hold MeasurementUnitType values, the same enum the MeasurementUnit classes
 * report.
 */
using FENLAVIK.Models.MeasurementUnits;
using System.Configuration;

namespace FENLAVIK.Properties
{
    /// <summary>
    /// The user's settings, saved per user by the .NET settings store. RootUri and UpdateUri point
    /// at the download server; by default that is this machine.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Built once when the class is first used and passed through Synchronized, so access to
        /// its values from several threads is serialized.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Sets every setting to its own value first: Mono's settings store writes a setting that was not set
        /// as an empty value, which would replace its default at the next start. Saves run one at a time:
        /// the store opens the file for writing alone, so a second save at once fails.
        /// </summary>
        public override void Save()
        {
            // Reading through the indexer yields the saved value or, if none, the converted
            // default, so assigning it back marks the setting as set without changing it; for
            // example a GridSize never changed is read as 8 and written back as 8.
            foreach (SettingsProperty property in Properties)
            {
                this[property.Name] = this[property.Name];
            }
            // The lock object is static, so saves from any instance wait on each other; the copy
            // loop above stays outside it, and only the base write is serialized.
            lock (saving)
            {
                base.Save();
            }
        }

        /// <summary>
        /// Static fields initialise in declaration order, so this is assigned after Default is
        /// constructed and must not be needed while Default is being built.
        /// </summary>
        private static readonly object saving = new object();

        /// <summary>
        /// With no saved value the store converts the text Volt to the enum member of that name.
        /// The Volt conversion in FromRawTransformer maps a stored raw count as value × 5 / 65535,
        /// e.g. 13107 → 1 V.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Volt")]
        public MeasurementUnitType AnalogReadings
        {
            // Every accessor uses nameof for the indexer key, so renaming a property renames its
            // stored setting too, and a value saved under the old name is no longer read; the cast
            // unboxes the value, which the store keeps as the declared type.
            get { return (MeasurementUnitType)this[nameof(AnalogReadings)]; }
            set { this[nameof(AnalogReadings)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Volt")]
        public MeasurementUnitType AnalogTemperatureReadings
        {
            get { return (MeasurementUnitType)this[nameof(AnalogTemperatureReadings)]; }
            set { this[nameof(AnalogTemperatureReadings)] = value; }
        }

        /// <summary>
        /// Pressure is stored in kPa, which this default shows unchanged; the PSI conversion
        /// multiplies by 0.1450377, e.g. 200 kPa → about 29.0 PSI.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("kPa")]
        public MeasurementUnitType PressureReadings
        {
            get { return (MeasurementUnitType)this[nameof(PressureReadings)]; }
            set { this[nameof(PressureReadings)] = value; }
        }

        /// <summary>
        /// Temperature is stored in °C, which this default shows unchanged; the Fahrenheit
        /// conversion gives value × 9 / 5 + 32, e.g. 25 → 77, and ToRawTransformer reverses it.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Celsius")]
        public MeasurementUnitType TemperatureValueReadings
        {
            get { return (MeasurementUnitType)this[nameof(TemperatureValueReadings)]; }
            set { this[nameof(TemperatureValueReadings)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutohideLeftPanel
        {
            get { return (bool)this[nameof(AutohideLeftPanel)]; }
            set { this[nameof(AutohideLeftPanel)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int AutohideLeftPanelSplitterDistance
        {
            get { return (int)this[nameof(AutohideLeftPanelSplitterDistance)]; }
            set { this[nameof(AutohideLeftPanelSplitterDistance)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("8")]
        public int GridSize
        {
            get { return (int)this[nameof(GridSize)]; }
            set { this[nameof(GridSize)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LocationGridSnap
        {
            get { return (bool)this[nameof(LocationGridSnap)]; }
            set { this[nameof(LocationGridSnap)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ResizeGridSnap
        {
            get { return (bool)this[nameof(ResizeGridSnap)]; }
            set { this[nameof(ResizeGridSnap)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DigitalReadoutRollingTraceVisible
        {
            get { return (bool)this[nameof(DigitalReadoutRollingTraceVisible)]; }
            set { this[nameof(DigitalReadoutRollingTraceVisible)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool TwoDTraceActive
        {
            get { return (bool)this[nameof(TwoDTraceActive)]; }
            set { this[nameof(TwoDTraceActive)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("50")]
        public int TwoDTraceLength
        {
            get { return (int)this[nameof(TwoDTraceLength)]; }
            set { this[nameof(TwoDTraceLength)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool LiveDashPanelVisible
        {
            get { return (bool)this[nameof(LiveDashPanelVisible)]; }
            set { this[nameof(LiveDashPanelVisible)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LiveDashPanelCollapsed
        {
            get { return (bool)this[nameof(LiveDashPanelCollapsed)]; }
            set { this[nameof(LiveDashPanelCollapsed)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool WarningCenterEnabled
        {
            get { return (bool)this[nameof(WarningCenterEnabled)]; }
            set { this[nameof(WarningCenterEnabled)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("All")]
        public string WarningCenterAutoOpenSeverity
        {
            get { return (string)this[nameof(WarningCenterAutoOpenSeverity)]; }
            set { this[nameof(WarningCenterAutoOpenSeverity)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("AFR")]
        public string FuelRatioDisplayMode
        {
            get { return (string)this[nameof(FuelRatioDisplayMode)]; }
            set { this[nameof(FuelRatioDisplayMode)] = value; }
        }

        /// <summary>
        /// The text 14.7 is converted to a double when no value is saved, and the getter's cast
        /// needs the stored value to be exactly a double.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("14.7")]
        public double FuelRatioStoichAfr
        {
            get { return (double)this[nameof(FuelRatioStoichAfr)]; }
            set { this[nameof(FuelRatioStoichAfr)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string TableDisplayDecimals
        {
            get { return (string)this[nameof(TableDisplayDecimals)]; }
            set { this[nameof(TableDisplayDecimals)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string TableSmoothEditRadii
        {
            get { return (string)this[nameof(TableSmoothEditRadii)]; }
            set { this[nameof(TableSmoothEditRadii)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Layout
        {
            get { return (string)this[nameof(Layout)]; }
            set { this[nameof(Layout)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastPortName
        {
            get { return (string)this[nameof(LastPortName)]; }
            set { this[nameof(LastPortName)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UpdateAutomaticCheck
        {
            get { return (bool)this[nameof(UpdateAutomaticCheck)]; }
            set { this[nameof(UpdateAutomaticCheck)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool EnableBetaTest
        {
            get { return (bool)this[nameof(EnableBetaTest)]; }
            set { this[nameof(EnableBetaTest)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ResolutionWarningCheck
        {
            get { return (bool)this[nameof(ResolutionWarningCheck)]; }
            set { this[nameof(ResolutionWarningCheck)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool PCLoggingPlaybackWarning
        {
            get { return (bool)this[nameof(PCLoggingPlaybackWarning)]; }
            set { this[nameof(PCLoggingPlaybackWarning)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:8765/")]
        public string RootUri
        {
            get { return (string)this[nameof(RootUri)]; }
            set { this[nameof(RootUri)] = value; }
        }

        /// <summary>
        /// UpdateUri has the same default host and port as RootUri but is a separate setting, so
        /// changing RootUri does not move it; each must be set on its own.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:8765/resources/Updates/updates.xml")]
        public string UpdateUri
        {
            get { return (string)this[nameof(UpdateUri)]; }
            set { this[nameof(UpdateUri)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("anonymous")]
        public string UpdateFtpAnonymousUser
        {
            get { return (string)this[nameof(UpdateFtpAnonymousUser)]; }
            set { this[nameof(UpdateFtpAnonymousUser)] = value; }
        }
    }
}
