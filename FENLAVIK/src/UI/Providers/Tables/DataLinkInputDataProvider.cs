/*
 * Converts values for one data link used as a table input. It picks that link's measurement unit
 * from the user's unit preferences and shows AFR-like links as lambda when that mode is on. The
 * constructor requires a model, chooses the preference matching the link's reading category, and
 * takes the first unit of that type. The settings handler repeats the choice when the relevant
 * preference changes and re-raises MeasurementUnit on fuel-ratio changes. GetLabel and GetValue
 * bypass the unit transformers only in lambda mode for AFR-like links.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.MeasurementUnits;
using FENLAVIK.Properties;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace FENLAVIK.UI.Providers.Tables
{
  public class DataLinkInputDataProvider : DataProvider
  {
    protected DataLinkModel dataLinkModel;

    private bool disposedValue;

    /// <summary>
    /// Assigning a new model does not choose a new unit. That happens only in the constructor and
    /// in the settings handler.
    /// </summary>
    public virtual DataLinkModel DataLinkModel
    {
      get { return dataLinkModel; }
      set
      {
        this.dataLinkModel = value;
      }
    }

    public DataLinkInputDataProvider(DataLinkModel dataLinkModel)
        : this(dataLinkModel, DEFAULT_FORMAT)
    {
    }

    /// <summary>
    /// base(format) starts with Raw and boundary checks on. A null model throws. If no unit matches
    /// the chosen type, or the link has no reading category and the type stays Unknown, the unit
    /// stays Raw unless a unit of type Unknown exists.
    /// </summary>
    public DataLinkInputDataProvider(DataLinkModel dataLinkModel, string format)
        : base(format)
    {
      Format = format;
      DataLinkModel = dataLinkModel ?? throw new ArgumentNullException("DataLinkModel is null");
      Settings.Default.PropertyChanged += Settings_PropertyChanged;

      // Default measurement unit type from preferences
      MeasurementUnitType measurementUnitType = MeasurementUnitType.Unknown;
      if (DataLinkModel.IsAnalogTemperatureReading)
      {
        measurementUnitType = Settings.Default.AnalogTemperatureReadings;
      }
      else if (DataLinkModel.IsAnalogReading)
      {
        measurementUnitType = Settings.Default.AnalogReadings;
      }
      else if (DataLinkModel.IsPressureReading)
      {
        measurementUnitType = Settings.Default.PressureReadings;
      }
      else if (DataLinkModel.IsTemperatureReading)
      {
        measurementUnitType = Settings.Default.TemperatureValueReadings;
      }

      // Search for the default measurement unit type
      foreach (MeasurementUnit measurementUnit in DataLinkModel.MeasurementUnits)
      {
        if (measurementUnit.MeasurementUnitType == measurementUnitType)
        {
          MeasurementUnit = measurementUnit;
          break;
        }
      }
    }

    /// <summary>
    /// Runs alongside the base handler, which updates the unit-type properties. Analog links that
    /// are also analog temperature are excluded, so they keep their temperature unit. When the
    /// changed setting does not fit this link, the type stays Unknown and the unit changes only if
    /// a unit of that type exists.
    /// </summary>
    private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (FuelRatioDisplayService.IsFuelRatioSetting(e.PropertyName))
      {
        this.OnPropertyChanged(this, nameof(MeasurementUnit), MeasurementUnit, MeasurementUnit);
        return;
      }

      MeasurementUnitType measurementUnitType = MeasurementUnitType.Unknown;

      if (e.PropertyName.Equals(nameof(Settings.AnalogTemperatureReadings))
        && DataLinkModel.IsAnalogTemperatureReading)
      {
        measurementUnitType = Settings.Default.AnalogTemperatureReadings;
      }
      else if (e.PropertyName.Equals(nameof(Settings.AnalogReadings))
        && DataLinkModel.IsAnalogReading
        && !DataLinkModel.IsAnalogTemperatureReading)
      {
        measurementUnitType = Settings.Default.AnalogReadings;
      }
      else if (e.PropertyName.Equals(nameof(Settings.PressureReadings))
        && DataLinkModel.IsPressureReading)
      {
        measurementUnitType = Settings.Default.PressureReadings;
      }
      else if (e.PropertyName.Equals(nameof(Settings.TemperatureValueReadings))
        && DataLinkModel.IsTemperatureReading)
      {
        measurementUnitType = Settings.Default.TemperatureValueReadings;
      }

      // Search for the default measurement unit type
      foreach (MeasurementUnit measurementUnit in DataLinkModel.MeasurementUnits)
      {
        if (measurementUnit.MeasurementUnitType == measurementUnitType)
        {
          MeasurementUnit = measurementUnit;
          break;
        }
      }
    }

    /// <summary>
    /// For example, in lambda mode raw 13.23 with "{0:0.###}" and stoichiometric AFR 14.7 shows
    /// "0.9", and the unit transformer is skipped.
    /// </summary>
    public override string GetLabel(string format, object obj)
    {
      if (FuelRatioDisplayService.IsLambdaMode && FuelRatioDisplayService.IsAfrLike(DataLinkModel) && obj is float rawValue)
      {
        return FuelRatioDisplayService.FormatValue(rawValue, format);
      }

      return base.GetLabel(format, obj);
    }

    /// <summary>
    /// Lambda input such as "0.9" comes back as 13.23 raw at stoichiometric AFR 14.7. Input that
    /// does not parse falls through to the base conversion, which returns 0 for such strings.
    /// </summary>
    public override float GetValue(object obj)
    {
      if (FuelRatioDisplayService.IsLambdaMode && FuelRatioDisplayService.IsAfrLike(DataLinkModel)
        && FuelRatioDisplayService.TryParseDisplayValue(obj, out float rawValue))
      {
        return rawValue;
      }

      return base.GetValue(obj);
    }
    /// <summary>
    /// Has its own flag because the base flag is private, then calls the base so its settings
    /// handler is removed too.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          Settings.Default.PropertyChanged -= Settings_PropertyChanged;
        }

        disposedValue = true;
      }

      base.Dispose(disposing);
    }
  }
}
