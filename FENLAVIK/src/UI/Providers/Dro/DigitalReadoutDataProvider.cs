/*
 * Supplies labels and values for one data-link readout. It picks that link's measurement unit from
 * the user's unit preferences and builds a numeric format from the link's decimal places.
 * ChangeNotifier holds the current DataLinkModel. Both its DataModelChanged event and changes to
 * the four inherited unit-type properties lead to UpdateMeasurementUnit. Labels try, in order, the
 * model's own text for a value, lambda formatting for AFR-like links, then percent styles by data
 * type, and finally the base conversion. Dispose unhooks its own events and clears DataLink, then
 * lets the base unhook its settings handler.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.MeasurementUnits;
using FENLAVIK.Properties;
using FENLAVIK.UI.Component.Widgets.ModelChanges;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using System;
using System.ComponentModel;

namespace FENLAVIK.UI.Providers.Dro
{
  public class DigitalReadoutDataProvider : DataProvider
  {
    private FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel.DataLink dataLink;

    private bool disposedValue;

    private DataLinkModelChangeNotifier ChangeNotifier { get; set; }

    /// <summary>
    /// Moves the PropertyChanged subscription from the old link to the new one, so only the current
    /// link can change Format, then rebuilds Format. The same instance is ignored. The cast
    /// requires the link to derive from BindableBase. Null only unsubscribes and falls back to two
    /// decimals.
    /// </summary>
    private FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel.DataLink DataLink
    {
      get { return dataLink; }
      set
      {
        if (!ReferenceEquals(dataLink, value))
        {
          if (dataLink != null)
          {
            ((BindableBase)DataLink).PropertyChanged -= DataLink_PropertyChanged;
          }
          this.dataLink = value;
          if (dataLink != null)
          {
            ((BindableBase)DataLink).PropertyChanged += DataLink_PropertyChanged;
          }
          UpdateDecimalPlaces();
        }
      }
    }

    private void DataLink_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
    {
      if (e.PropertyName.Equals(nameof(FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel.DataLink.DecimalPlaces)))
      {
        UpdateDecimalPlaces();
      }
    }

    /// <summary>
    /// Builds positive;negative;zero sections. For 3 decimals this gives "{0:0.000;-0.000;0.000}",
    /// so 1.5 shows "1.500" and -0.0001, which rounds to zero, shows "0.000" rather than "-0.000".
    /// A null link uses 2 decimals, and 0 or fewer uses the integer format "{0:0;-0;0}".
    /// </summary>
    private void UpdateDecimalPlaces()
    {
      int decimals = dataLink?.DecimalPlaces ?? 2;
      if (decimals > 0)
      {
        string zeros = new string('0', decimals);
        this.Format = "{0:0." + zeros + ";-0." + zeros + ";0." + zeros + "}";
      }
      else
      {
        this.Format = "{0:0;-0;0}";
      }
    }

    private IApplicationModel ApplicationModel { get; set; }

    /// <summary>
    /// base(false) turns off boundary checks in both transformers. The base constructor set the
    /// unit-type properties before this class subscribes, so those first assignments do not call
    /// UpdateMeasurementUnit. DataModelChanged is hooked before DataId is set, so any change the
    /// notifier raises for the new id is handled.
    /// </summary>
    public DigitalReadoutDataProvider(IApplicationModel applicationModel,
        FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel.DataLink dataLink)
        : base(false)
    {
      ApplicationModel = applicationModel;
      DataLink = dataLink;
      this.PropertyChanged += DigitalReadoutDataProvider_PropertyChanged;

      // This is separate from the base class subscription, so both handlers run on every setting
      // change.
      Settings.Default.PropertyChanged += Settings_PropertyChanged;

      ChangeNotifier = new DataLinkModelChangeNotifier(ApplicationModel);
      ChangeNotifier.DataModelChanged += DataModelChanged;
      ChangeNotifier.DataId = dataLink;
    }

    /// <summary>
    /// Raises MeasurementUnit with the same old and new value so bound views re-render after a mode
    /// or stoichiometric change, even though the unit itself is unchanged.
    /// </summary>
    private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (FuelRatioDisplayService.IsFuelRatioSetting(e.PropertyName))
      {
        this.OnPropertyChanged(this, nameof(MeasurementUnit), MeasurementUnit, MeasurementUnit);
      }
    }

    private void DigitalReadoutDataProvider_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
    {
      if (e.PropertyName.Equals("AnalogMeasurementUnitType") || e.PropertyName.Equals("TemperatureAnalogMeasurementUnitType") || e.PropertyName.Equals("PressureMeasurementUnitType") || e.PropertyName.Equals("TemperatureMeasurementUnitType"))
      {
        UpdateMeasurementUnit();
      }
    }

    private void DataModelChanged(object sender, DataLinkModel dataLinkModel)
    {
      UpdateMeasurementUnit();
    }

    /// <summary>
    /// Categories are checked in a fixed order. A model flagged both as analog temperature and as
    /// analog therefore uses the temperature preference. The first unit whose type matches wins. A
    /// null model or no match falls back to a new Raw.
    /// </summary>
    public void UpdateMeasurementUnit()
    {
      MeasurementUnit currentMeasurementUnit = new FENLAVIK.Models.MeasurementUnits.Raw();
      DataLinkModel dataModel = ChangeNotifier.DataModel;
      if (dataModel != null)
      {
        if (dataModel.IsAnalogTemperatureReading)
        {
          foreach (MeasurementUnit measurementUnit in dataModel.MeasurementUnits)
          {
            if (measurementUnit.MeasurementUnitType == TemperatureAnalogMeasurementUnitType)
            {
              currentMeasurementUnit = measurementUnit;
              break;
            }
          }
        }
        else if (dataModel.IsAnalogReading)
        {
          foreach (MeasurementUnit measurementUnit2 in dataModel.MeasurementUnits)
          {
            if (measurementUnit2.MeasurementUnitType == AnalogMeasurementUnitType)
            {
              currentMeasurementUnit = measurementUnit2;
              break;
            }
          }
        }
        else if (dataModel.IsPressureReading)
        {
          foreach (MeasurementUnit measurementUnit3 in dataModel.MeasurementUnits)
          {
            if (measurementUnit3.MeasurementUnitType == PressureMeasurementUnitType)
            {
              currentMeasurementUnit = measurementUnit3;
              break;
            }
          }
        }
        else if (dataModel.IsTemperatureReading)
        {
          foreach (MeasurementUnit measurementUnit4 in dataModel.MeasurementUnits)
          {
            if (measurementUnit4.MeasurementUnitType == TemperatureMeasurementUnitType)
            {
              currentMeasurementUnit = measurementUnit4;
              break;
            }
          }
        }
      }
      MeasurementUnit = currentMeasurementUnit;
    }

    /// <summary>
    /// A non-null GetTextForValue result wins over any number formatting. Without a model the base
    /// conversion is used. Non-float objects give ToString, or null.
    /// </summary>
    public override string GetLabel(string format, object obj)
    {
      var label = "";
      if (obj is float)
      {
        float value = (float)obj;
        DataLinkModel model = ChangeNotifier.DataModel;
        if (model != null)
        {
          label = model.GetTextForValue(value);
          if (label != null) { }
          else if (FuelRatioDisplayService.IsLambdaMode && FuelRatioDisplayService.IsAfrLike(model))
          {
            label = FuelRatioDisplayService.FormatValue(value, format);
          }
          else
          {
            switch (model.DataTypeSet)
            {
              case Models.Data.DataLink.DataType.TrimModPercent:
                // The value is treated as a multiplier around 1. For example, 1.05 becomes 0.05
                // and shows "+5.0 %", 0.975 becomes -0.025 and shows "-2.5 %", and exactly 1 shows
                // "+0.0 %". The unit transformer and the format parameter are not applied.
                float trimmod = value - 1.0f;
                if (trimmod < 0)
                {
                  label = trimmod.ToString("#0.0# %");
                }
                else
                {
                  label = trimmod.ToString("+#0.0# %");
                }
                break;
              case Models.Data.DataLink.DataType.Percent:
                // For example, 0.5 shows "50.0 %", without unit conversion.
                label = value.ToString("#0.0# %");
                break;
              case Models.Data.DataLink.DataType.Normal:
              default:
                label = base.GetLabel(format, obj);
                break;
            }
          }
        }
        else
        {
          return base.GetLabel(format, obj);
        }
      }
      else
      {
        label = obj?.ToString();
      }
      return label;
    }

    /// <summary>
    /// In lambda mode, for an AFR-like model, the input is read as lambda and multiplied by the
    /// stoichiometric AFR, skipping the unit transformer. A null model is never AFR-like.
    /// </summary>
    public override float GetValue(object obj)
    {
      DataLinkModel model = ChangeNotifier.DataModel;
      if (FuelRatioDisplayService.IsLambdaMode && FuelRatioDisplayService.IsAfrLike(model)
        && FuelRatioDisplayService.TryParseDisplayValue(obj, out float rawValue))
      {
        return rawValue;
      }

      return base.GetValue(obj);
    }
    /// <summary>
    /// Each class keeps its own disposed flag because the base flag is private, so the base Dispose
    /// still runs its own unhooking.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          ChangeNotifier.DataModelChanged -= new System.EventHandler<FENLAVIK.Models.Data.DataLink.DataLinkModel>(this.DataModelChanged);
          Settings.Default.PropertyChanged -= Settings_PropertyChanged;
          this.DataLink = null;
        }

        disposedValue = true;
      }

      base.Dispose(disposing);
    }
  }
}
