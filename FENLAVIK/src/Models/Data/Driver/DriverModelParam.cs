using FENLAVIK.Models.MeasurementUnits;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace FENLAVIK.Models.Data.Driver
{
    [XmlRoot("DriverModelParam")]
	public class DriverModelParam : FENLAVIK.Util.ComponentModel.RecursiveBindableBase, ICloneable
    {
		[XmlElement("ValidationGroup")]
		public string ValidationGroup { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("DisplayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Return DisplayName if it exists otherwise its just Name prop.
        /// </summary>
        [XmlIgnore]
        public string UsedName
        {
            get
            {
                // QuickFix to display Info parameter without display name
                return string.IsNullOrEmpty(DisplayName) ? Name : DisplayName;
            }
        }

        [XmlElement("SectionName")]
        public string SectionName { get; set; }

		[XmlElement("type")]
        public ParamType Type { get; set; }

		[XmlElement("readOnly")]
        public bool ReadOnly { get; set; }

        [XmlElement("Hidden")]
        public bool Hidden { get; set; }

        /// <summary>
        /// <para>Specifies whether the driver needs to be reset for this configuration parameter 
        /// change to take effect. If 'True' it means the Reset Driver button needs to be pressed for 
        /// the change to work. I.e. Wake on CAN circuitry needs to be "re-learned", etc.</para>
        /// </summary>
        [XmlElement("RequiresReset")]
        public bool RequiresReset { get; set; }

        [XmlElement("ToolTipText")]
		public string ToolTipText { get; set; }

		[XmlElement("value")]
		public float Value
		{
			get { return _value; }
			// SetProperty raises change notification for binding; the other properties do not
			// notify.
			set { SetProperty(ref _value, value); }
		}
		private float _value;

        [XmlElement("Min")]
        public float Min { get; set; }

        [XmlElement("Max")]
        public float Max { get; set; }

        [XmlElement("CheckRange")]
        public bool CheckRange { get; set; }

		[XmlElement("ViewConstraint")]
		public DriverModelParamViewConstraint ViewConstraint { get; set; }

        [XmlArray("options", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItem("comboBoxOption", Type = typeof(ComboBoxOption), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ComboBoxOption[] Options { get; set; }

		[XmlArray(ElementName = "MeasurementUnitTypes")]
		[XmlArrayItem(Type = typeof(Raw))]
		[XmlArrayItem(Type = typeof(Volt))]
		[XmlArrayItem(Type = typeof(Ohm))]
		[XmlArrayItem(Type = typeof(KPa))]
		[XmlArrayItem(Type = typeof(PSI))]
		[XmlArrayItem(Type = typeof(Celsius))]
		[XmlArrayItem(Type = typeof(Fahrenheit))]
		public MeasurementUnit[] MeasurementUnits
		{
			get { return measurementUnits; }
			set
			{
				// A null assignment is ignored, keeping the previous units and flags, so
				// MeasurementUnits is never null.
				if (value != null)
				{
					measurementUnits = value;

					// Flags are rebuilt from scratch so units from an earlier assignment do not
					// linger, e.g. Volt plus Celsius sets IsAnalogReading and
					// IsTemperatureReading.
					MeasurementUnitTypes = MeasurementUnitType.Unknown;
					foreach (MeasurementUnit muVal in value)
						MeasurementUnitTypes |= muVal.MeasurementUnitType;

					IsAnalogReading					= MeasurementUnitTypes.HasFlag(MeasurementUnitType.Volt);
					IsAnalogTemperatureReading		= MeasurementUnitTypes.HasFlag(MeasurementUnitType.Ohm);
					IsPressureReading				= MeasurementUnitTypes.HasFlag(MeasurementUnitType.kPa);
					IsTemperatureReading			= MeasurementUnitTypes.HasFlag(MeasurementUnitType.Celsius);
				}
			}
		}
		/// <summary>
		/// Starts empty so the getter never returns null before deserialization.
		/// </summary>
		private MeasurementUnit[] measurementUnits = new MeasurementUnit[] { };

		[XmlIgnore]
		public MeasurementUnitType MeasurementUnitTypes { get; private set; }

		[XmlIgnore]
		public bool IsAnalogTemperatureReading { get; private set; }

		[XmlIgnore]
		public bool IsAnalogReading { get; private set; }

		[XmlIgnore]
		public bool IsPressureReading { get; private set; }

		[XmlIgnore]
		public bool IsTemperatureReading { get; private set; }

		/// <summary>
		/// Parameterless constructor required by XmlSerializer.
		/// </summary>
		public DriverModelParam()	{ }

        /// <summary>
        /// Copy constructor used by Clone; protected so subclasses can copy the base fields.
        /// </summary>
        protected DriverModelParam(DriverModelParam obj)
        {
			ValidationGroup	 = obj.ValidationGroup;
            Name             = obj.Name;
            DisplayName      = obj.DisplayName;
            SectionName      = obj.SectionName;
            Type             = obj.Type;
            ReadOnly         = obj.ReadOnly;
            Hidden           = obj.Hidden;
            RequiresReset    = obj.RequiresReset;
            ToolTipText      = obj.ToolTipText;
            Value            = obj.Value;
            Min              = obj.Min;
            Max              = obj.Max;
			CheckRange       = obj.CheckRange;
			MeasurementUnits = obj.MeasurementUnits.ToArray();
			// ViewConstraint and its AcceptedValues array are cloned, so editing a copy's
			// constraint never changes the source.
			ViewConstraint   = (DriverModelParamViewConstraint)obj.ViewConstraint?.Clone();

            // A null Options stays null in the copy, which IsCompatibleWith would then dereference
            // for a ComboBox param.
            if (obj.Options != null)
            {
                Options = new ComboBoxOption[obj.Options.Length];
                // Only the array is new; the ComboBoxOption objects are shared with the source
                // param.
                for (int i = 0; i < this.Options.Length; i++) this.Options[i] = obj.Options[i];
            }
        }
        
        /// <summary>
        /// Two params are compatible when names match ignoring case, types match, and for ComboBox
        /// the options match pairwise by name and Id in the same order. Display name, limits and
        /// value are not compared.
        /// </summary>
        public bool IsCompatibleWith(DriverModelParam otherParam)
        {
            // Check names
            if (!this.Name.Equals(otherParam.Name, StringComparison.InvariantCultureIgnoreCase)) return false;

            // Check their different types match
            if (this.Type != otherParam.Type) return false;

            // Check combobox options
            if (this.Type == ParamType.ComboBox)
            {
                // Check lengths
                if (this.Options.Length != otherParam.Options.Length) return false;

                // Check matching values
                for (int i = 0; i < this.Options.Length; i++)
                {
                    var option      = this.Options[i];
                    var otherOption = otherParam.Options[i];

                    // Check names are the same
                    if (!option.Name.Equals(otherOption.Name, StringComparison.InvariantCultureIgnoreCase)) return false;

                    // Check the ids are the same
                    if (option.Id != otherOption.Id) return false;
                }
            }

            return true;
        }


        /// <summary>
        /// <para>Checks whether the view control element refresh (updated EnabledChanged event for 
        /// each control element. The EnabledChanged event removes or blocks certain drivers configuration fields
        /// if the field is not applicable for the given model truck.</para>
        /// </summary>
        public bool IsEnabled(DriverModelParam[] CfgParams)
        {
            // A constraint with no accepted values counts as no constraint, so ReadOnly is checked
            // only then; a non-empty constraint overrides ReadOnly.
            if (this.ViewConstraint != null && !this.ViewConstraint.IsEmpty())
            {
                // Get mentioned param
                DriverModelParam ViewConstraintParam = CfgParams[this.ViewConstraint.ParamIndex];

                // If the value of that param is not in the accepted values
                if (!this.ViewConstraint.AcceptedValues.Contains(ViewConstraintParam.Value))
                {
                    // Then
                    return false;
                }
            }
            else if (this.ReadOnly)
            {
                // Param cannot be altered, readonly
                return false;
            }

            return true;
        }

        /// <summary>
        /// Virtual so derived params can return their own type.
        /// </summary>
        public virtual object Clone()
        {
            return new DriverModelParam(this);
        }
	}

	public class DriverModelParamViewConstraint : ICloneable
	{
		[XmlElement("ParamIndex")]
		public int ParamIndex { get; set; }

		[XmlArray("AcceptedValues")]
		public float[] AcceptedValues { get; set; }

		public DriverModelParamViewConstraint() { }

		protected DriverModelParamViewConstraint(DriverModelParamViewConstraint obj)
		{
			ParamIndex		= obj.ParamIndex;
			// ToArray gives the copy its own array of values.
			AcceptedValues	= obj.AcceptedValues?.ToArray();
		}

		/// <summary>
		/// Empty means null or zero accepted values.
		/// </summary>
		public bool IsEmpty()
		{
			return this.AcceptedValues == null || this.AcceptedValues.Length == 0;
		}

		public virtual object Clone()
		{
			return new DriverModelParamViewConstraint(this);
		}
	}
}
