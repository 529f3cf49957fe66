/*
 * Converts raw float values to display text in the chosen measurement unit and back, and keeps
 * four unit-type preferences in step with application settings. The main constructor builds a
 * to-raw and a from-raw transformer that share one boundary-check flag. It then seeds the four
 * unit-type properties from Settings.Default and subscribes to its changes, and Dispose removes
 * that subscription. GetLabel sends floats through the unit's Accept with the from-raw transformer
 * and formats the result. GetValue sends floats or parsed strings through the to-raw transformer.
 * GetDisplayValue reuses GetLabel to get the converted number back as a float.
 */
using FENLAVIK.Models.MeasurementUnits;
using FENLAVIK.Models.MeasurementUnits.Transformer;
using FENLAVIK.Properties;
using FENLAVIK.Util.ComponentModel;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace FENLAVIK.UI.Providers
{
  public class DataProvider : RecursiveBindableBase, IDataProvider
  {
    /// <summary>
    /// Built in the constructor with the same checkBoundaries flag as FromRawTransformer. GetValue
    /// uses it to turn display values into raw ones, and GetLabel uses the other to go the opposite
    /// way.
    /// </summary>
    protected IMeasurementUnitTransformer ToRawTransformer;

    protected IMeasurementUnitTransformer FromRawTransformer;

    /// <summary>
    /// Shows up to three optional decimals, rounded: 1.5f gives "1.5", 2f gives "2" and 0.12345f
    /// gives "0.123" (decimal separator from the current culture).
    /// </summary>
    protected static readonly string DEFAULT_FORMAT = "{0:0.###}";

    /// <summary>
    /// The "R" format lets GetDisplayValue turn the converted value into text and parse it back
    /// without losing digits to rounding.
    /// </summary>
    private const string RoundTripFormat = "{0:R}";

    /// <summary>
    /// Starts as Raw so the unit is non-null even before the constructor assigns its argument.
    /// </summary>
    protected MeasurementUnit measurementUnit = new Raw();

    protected MeasurementUnitType analogMeasurementUnitType;

    protected MeasurementUnitType temperatureAnalogMeasurementUnitType;

    protected MeasurementUnitType pressureMeasurementUnitType;

    protected MeasurementUnitType temperatureMeasurementUnitType;

    protected string format;

    private bool disposedValue;

    public virtual MeasurementUnit MeasurementUnit
    {
      get => measurementUnit;
      set => SetProperty(ref measurementUnit, value);
    }

    public virtual MeasurementUnitType AnalogMeasurementUnitType
    {
      get => analogMeasurementUnitType;
      set => SetProperty(ref analogMeasurementUnitType, value);
    }

    public virtual MeasurementUnitType TemperatureAnalogMeasurementUnitType
    {
      get => temperatureAnalogMeasurementUnitType;
      set => SetProperty(ref temperatureAnalogMeasurementUnitType, value);
    }

    public virtual MeasurementUnitType PressureMeasurementUnitType
    {
      get => pressureMeasurementUnitType;
      set => SetProperty(ref pressureMeasurementUnitType, value);
    }

    public virtual MeasurementUnitType TemperatureMeasurementUnitType
    {
      get => temperatureMeasurementUnitType;
      set => SetProperty(ref temperatureMeasurementUnitType, value);
    }

    public virtual string Format
    {
      get => format;
      set => SetProperty(ref format, value);
    }

    public DataProvider()
        : this(new Raw(), DEFAULT_FORMAT, true)
    {
    }

    public DataProvider(bool checkBoundaries)
        : this(new Raw(), DEFAULT_FORMAT, checkBoundaries)
    {
    }

    public DataProvider(MeasurementUnit measurementUnit)
        : this(measurementUnit, DEFAULT_FORMAT, true)
    {
    }

    public DataProvider(MeasurementUnit measurementUnit, bool checkBoundaries)
        : this(measurementUnit, DEFAULT_FORMAT, checkBoundaries)
    {
    }

    public DataProvider(string format)
        : this(new Raw(), format, true)
    {
    }

    /// <summary>
    /// Every other constructor chains here, passing Raw, DEFAULT_FORMAT or true for the arguments
    /// it omits.
    /// </summary>
    public DataProvider(MeasurementUnit measurementUnit, string format, bool checkBoundaries)
    {
      ToRawTransformer = new ToRawTransformer(checkBoundaries);
      FromRawTransformer = new FromRawTransformer(checkBoundaries);
      MeasurementUnit = measurementUnit;
      Format = format;
      // Settings.Default is static, so this handler keeps the provider reachable until
      // Dispose(true) removes it.
      Settings.Default.PropertyChanged += Settings_PropertyChanged;
      AnalogMeasurementUnitType = Settings.Default.AnalogReadings;
      TemperatureAnalogMeasurementUnitType = Settings.Default.AnalogTemperatureReadings;
      PressureMeasurementUnitType = Settings.Default.PressureReadings;
      TemperatureMeasurementUnitType = Settings.Default.TemperatureValueReadings;
    }

    /// <summary>
    /// Each of the four setting names maps to the property of the same meaning, and any other name
    /// is ignored.
    /// </summary>
    private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("AnalogReadings"))
      {
        AnalogMeasurementUnitType = Settings.Default.AnalogReadings;
      }
      else if (e.PropertyName.Equals("AnalogTemperatureReadings"))
      {
        TemperatureAnalogMeasurementUnitType = Settings.Default.AnalogTemperatureReadings;
      }
      else if (e.PropertyName.Equals("PressureReadings"))
      {
        PressureMeasurementUnitType = Settings.Default.PressureReadings;
      }
      else if (e.PropertyName.Equals("TemperatureValueReadings"))
      {
        TemperatureMeasurementUnitType = Settings.Default.TemperatureValueReadings;
      }
    }

    public virtual string GetLabel(object obj)
    {
      return GetLabel(Format, obj);
    }

    /// <summary>
    /// When obj is a float, the unit converts it from raw and the result is formatted. The label
    /// stays "" if the unit is null or the transformer yields no value. Any other object uses
    /// ToString, and a null obj returns null.
    /// </summary>
    public virtual string GetLabel(string format, object obj)
    {
      var label = "";

      if (obj is float)
      {
        float value = (float)obj;

        var x = MeasurementUnit?.Accept(FromRawTransformer, value);

        if (x.HasValue)
        {
          label = string.Format(format, x.Value);
        }
      }
      else
      {
        label = obj?.ToString();
      }

      return label;
    }

    /// <summary>
    /// Formats with "R" through the virtual GetLabel, then parses the text back in the current
    /// culture. If the label is empty or is text an override produced, such as a percentage, the
    /// parse fails and rawValue comes back unchanged.
    /// </summary>
    public virtual float GetDisplayValue(float rawValue)
    {
      if (!float.TryParse(GetLabel(RoundTripFormat, rawValue), NumberStyles.Float, CultureInfo.CurrentCulture, out var displayValue))
      {
        return rawValue;
      }

      return displayValue;
    }

    /// <summary>
    /// Returns 0 when a string does not parse, when the transformer yields no value, or when obj is
    /// neither a string nor a float, including null. Strings are parsed in the current culture.
    /// </summary>
    public virtual float GetValue(object obj)
    {
      float value = 0f;

      if (obj is string)
      {
        string str = (string)obj;

        float f = 0f;

        if (float.TryParse(str, out f))
        {
          var x = MeasurementUnit.Accept(ToRawTransformer, f);

          if (x.HasValue)
          {
            value = x.Value;
          }
        }
      }
      else if (obj is float)
      {
        float f = (float)obj;

        var x = MeasurementUnit.Accept(ToRawTransformer, f);

        if (x.HasValue)
        {
          value = x.Value;
        }
      }

      return value;
    }

    /// <summary>
    /// The flag makes repeated Dispose calls unhook only once.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          Settings.Default.PropertyChanged -= Settings_PropertyChanged;
        }

        disposedValue = true;
      }
    }

    public void Dispose()
    {
      Dispose(disposing: true);
    }
  }
}
