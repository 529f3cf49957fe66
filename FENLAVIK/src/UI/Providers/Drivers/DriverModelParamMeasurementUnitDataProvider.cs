#region Using Directives

using FENLAVIK.Models;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.MeasurementUnits;
using FENLAVIK.Properties;

using System;
using System.ComponentModel;
using System.Windows.Forms;
#endregion

namespace FENLAVIK.UI.Providers.Drivers
{
    /// <summary>
    /// Shows a parameter's readings in the unit chosen in the user settings, and follows changes to
    /// those settings until it is disposed.
    /// </summary>
    public class DriverModelParamMeasurementUnitDataProvider : DataProvider
    {
        #region Protected Fields
        protected DriverModelParam driverModelParam;
        #endregion Protected Fields
        #region Private Fields
        private bool disposedValue;
        #endregion Private Fields
        #region Public Properties
        public virtual DriverModelParam DriverModelParam { get => driverModelParam; set => driverModelParam = value; }

        #endregion Public Properties

        #region Public Constructor

        /// <summary>
        /// Instantiates a new instance of the <see cref="DriverModelParamMeasurementUnitDataProvider"/> class.
        /// </summary>
        /// <param name="driverModelParam"> the device driver model param</param>
        public DriverModelParamMeasurementUnitDataProvider(DriverModelParam driverModelParam) : this(driverModelParam, DEFAULT_FORMAT) { }

        /// <summary>
        /// Instantiates a new instance of the <see cref="DriverModelParamMeasurementUnitDataProvider"/> class.
        /// </summary>
        /// <param name="driverModelParam"> the device driver model param</param>
        /// <param name="format"> the format to use when representing the data </param>
        public DriverModelParamMeasurementUnitDataProvider(DriverModelParam driverModelParam, string format) : base(format)
        {

            // Set the format
            Format = format;

            // Make sure that the driver model param is not null
            DriverModelParam = driverModelParam ?? throw (new ArgumentNullException("DriverModelParam is null"));

            // Setup the settings handler
            Settings.Default.PropertyChanged += new PropertyChangedEventHandler(Settings_PropertyChanged);

            // Check if there is a setting for the measurement unit
            MeasurementUnitType measurementUnitType = MeasurementUnitType.Unknown;
            // Analog temperature is checked before plain analog, so a parameter flagged as both
            // takes the analog temperature setting.
            if (DriverModelParam.IsAnalogTemperatureReading)
            {
                measurementUnitType = Settings.Default.AnalogTemperatureReadings;
            }
            else if (DriverModelParam.IsAnalogReading)
            {
                measurementUnitType = Settings.Default.AnalogReadings;
            }
            else if (DriverModelParam.IsPressureReading)
            {
                measurementUnitType = Settings.Default.PressureReadings;
            }
            else if (DriverModelParam.IsTemperatureReading)
            {
                measurementUnitType = Settings.Default.TemperatureValueReadings;
            }

            // Check to see if any unit matches
            foreach (MeasurementUnit measurementUnit in DriverModelParam.MeasurementUnits)
            {
                // The first unit of the matching type wins. If none matches, MeasurementUnit keeps
                // its earlier value.
                if (measurementUnit.MeasurementUnitType == measurementUnitType)
                {
                    MeasurementUnit = measurementUnit;
                    break;
                }
            }
        }

        /// <summary>
        /// Method to set the new measurement unit if it is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Stays Unknown when the changed setting does not apply to this parameter, so only a
            // unit whose type is Unknown could then be picked.
            MeasurementUnitType measurementUnitType = MeasurementUnitType.Unknown;
            // Each name must match the settings property exactly, or that change is never picked
            // up.
            if (e.PropertyName.Equals("AnalogTemperatureReadings")
                && DriverModelParam.IsAnalogTemperatureReading)
            {
                measurementUnitType = Settings.Default.AnalogTemperatureReadings;
            }
            else if (e.PropertyName.Equals("AnalogReadings")
                && DriverModelParam.IsAnalogReading
                && !DriverModelParam.IsAnalogTemperatureReading)
            {
                measurementUnitType = Settings.Default.AnalogReadings;
            }
            else if (e.PropertyName.Equals("PressureReadings")
                && DriverModelParam.IsPressureReading)
            {
                measurementUnitType = Settings.Default.PressureReadings;
            }
            else if (e.PropertyName.Equals("TemperatureValueReadings")
                && DriverModelParam.IsTemperatureReading)
            {
                measurementUnitType = Settings.Default.TemperatureValueReadings;
            }

            // Check to see if any unit matches
            foreach (MeasurementUnit measurementUnit in DriverModelParam.MeasurementUnits)
            {
                if (measurementUnit.MeasurementUnitType == measurementUnitType)
                {
                    MeasurementUnit = measurementUnit;
                    break;
                }
            }
        }
        #endregion Public Constructor
        #region IDisposable Support
        /// <summary>
        /// Settings.Default is static and holds a reference to this provider through the handler
        /// until it is removed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Guards against removing the handler twice when Dispose is called again.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Remove the settings handler
                    Settings.Default.PropertyChanged -= new PropertyChangedEventHandler(Settings_PropertyChanged);
                }

                // Set even when not disposing, because the handler can only be safely removed on
                // the disposing path.
                disposedValue = true;
            }

            // Call the base dispose
            base.Dispose(disposing);
        }
        #endregion IDisposable Support
    }
}
