/*
 * Wraps a DataLinkModel for display and picks its measurement unit from the user's settings. At
 * construction it matches the analog-temperature or analog reading setting against the model's
 * units. It also subscribes to Settings.Default.PropertyChanged so that a later change to either
 * setting swaps the unit. Dispose removes that subscription before disposing the base class.
 */
using FENLAVIK.Models;
using FENLAVIK.Models.MeasurementUnits;
using FENLAVIK.Properties;
using System;
using System.ComponentModel;

namespace FENLAVIK.UI.Providers
{
    public class DataLinkDataProvider : DataProvider
    {
        protected DataLinkModel dataLinkModel;
        public virtual DataLinkModel DataLinkModel
        {
            get { return dataLinkModel; }
            set { SetProperty(ref dataLinkModel, value); }
        }

        /// <summary>
        /// Uses the base class DEFAULT_FORMAT as the label format.
        /// </summary>
        public DataLinkDataProvider(DataLinkModel dataLinkModel) : this(dataLinkModel, DEFAULT_FORMAT)
        {
        }

        public DataLinkDataProvider(DataLinkModel dataLinkModel, string format) : base(format)
        {
            // A null model throws here, before the settings handler is attached, so a failed
            // construction leaves no subscription behind.
            DataLinkModel = dataLinkModel ?? throw new ArgumentNullException($"{nameof(DataLinkModel)} is null");

            Settings.Default.PropertyChanged += Settings_PropertyChanged;

            // make sure we show the proper measurement unit type, if configured in the settings
            MeasurementUnitType measUnitType = MeasurementUnitType.Unknown;
            // The temperature check comes first, so a model that is both a temperature and an
            // analog reading follows the temperature setting. A model that is neither keeps
            // Unknown, and only a unit typed Unknown would then match.
            if (DataLinkModel.IsAnalogTemperatureReading)
            {
                measUnitType = Settings.Default.AnalogTemperatureReadings;
            }
            else if (DataLinkModel.IsAnalogReading)
            {
                measUnitType = Settings.Default.AnalogReadings;
            }

            // The first unit whose type matches wins; if none matches, MeasurementUnit is not
            // assigned here.
            foreach (var unit in DataLinkModel.MeasurementUnits)
            {
                if (unit.MeasurementUnitType == measUnitType)
                {
                    MeasurementUnit = unit;
                    break;
                }
            }
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MeasurementUnitType prefMeasUnitType = MeasurementUnitType.Unknown;
            // A change to an unrelated setting leaves the displayed unit as it is.
            if (e.PropertyName.Equals(nameof(Settings.Default.AnalogTemperatureReadings)) && DataLinkModel.IsAnalogTemperatureReading)
            {
                prefMeasUnitType = Settings.Default.AnalogTemperatureReadings;
            }
            else if (e.PropertyName.Equals(nameof(Settings.Default.AnalogReadings))
                && DataLinkModel.IsAnalogReading
                && !DataLinkModel.IsAnalogTemperatureReading)
            {
                prefMeasUnitType = Settings.Default.AnalogReadings;
            }
            else
            {
                return;
            }

            foreach (var unit in DataLinkModel.MeasurementUnits)
            {
                if (unit.MeasurementUnitType == prefMeasUnitType)
                {
                    MeasurementUnit = unit;
                    break;
                }
            }
        }


        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls


        /// <summary>
        /// The disposedValue flag makes repeated calls skip the unsubscribe, while base.Dispose
        /// still runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Settings.Default lives for the whole application, so leaving the handler
                    // attached would keep this provider reachable and still reacting to settings
                    // changes.
                    Settings.Default.PropertyChanged -= Settings_PropertyChanged;
                }

                disposedValue = true;
            }

            // dispose of parent last
            base.Dispose(disposing);
        }
        #endregion
    }
}
