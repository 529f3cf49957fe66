/*
 * Exposes each driver configuration parameter as one string row in a WinForms PropertyGrid, where
 * combo-box parameters also get a drop-down of their option names. Reads and writes always go
 * through the owner's `DriverModel.ConfigParams[index]`. `SetValue` parses the grid text,
 * validates it for duplicates, range and cross-parameter relations, asks the user through
 * `owner.MessageBoxDialog` when needed, then stores the model and asks the owner to refresh.
 * Whether a row is editable depends on the parameter's own flag and on the value of the parameter
 * named by its view constraint. Each descriptor owns a measurement-unit provider that is released
 * only through `Dispose`.
 */
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.UI.Model.Widgets.Driver.DriverParam;
using FENLAVIK.UI.Providers.Drivers;
using FENLAVIK.UI.Views.MessageBoxes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.Driver.PropertyGrid
{
    /// <summary>
    /// One descriptor stands for one index into the driver model's config parameter array, so the
    /// grid row follows whatever parameter currently sits at that index.
    /// </summary>
    internal sealed class DriverConfigPropertyDescriptor : PropertyDescriptor, IDisposable
    {
        private readonly DriverPropertyGridAdapter owner;
        private readonly int index;
        private readonly string category;
        private readonly DriverModelParamMeasurementUnitDataProvider measurementProvider;
        private readonly TypeConverter converter;

        /// <summary>
        /// The property name is "Config" plus the index padded to three digits, for example index 7
        /// gives "Config007". The attributes are built by a static helper because the base
        /// constructor runs before any instance field is assigned.
        /// </summary>
        public DriverConfigPropertyDescriptor(DriverPropertyGridAdapter owner, int index, string category)
            : base("Config" + index.ToString("000", CultureInfo.InvariantCulture), BuildAttributes(owner, index, category))
        {
            this.owner = owner;
            this.index = index;
            this.category = category;
            // `Param` reads through `owner`, so this line must follow the assignment of `owner`
            // above.
            measurementProvider = new DriverModelParamMeasurementUnitDataProvider(Param);
            if (Param.Type == ParamType.ComboBox)
            {
                // Only combo-box parameters get the option-name converter. For other types
                // `converter` stays null and `Converter` falls back to the base converter.
                converter = new DriverComboOptionTypeConverter(Param.Options);
            }
        }

        /// <summary>
        /// Looked up on every access instead of cached, so a changed array element or value is
        /// always seen.
        /// </summary>
        public DriverModelParam Param
        {
            get
            {
                return owner.DriverModel.ConfigParams[index];
            }
        }

        public override Type ComponentType
        {
            get
            {
                return typeof(DriverPropertyGridAdapter);
            }
        }

        public override TypeConverter Converter
        {
            get
            {
                return converter ?? base.Converter;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                // Evaluated live on each call, while the `ReadOnlyAttribute` built in
                // `BuildAttributes` is a snapshot taken when the descriptor is created.
                return Param.ReadOnly || !IsConstraintEnabled();
            }
        }

        public override Type PropertyType
        {
            get
            {
                return typeof(string);
            }
        }

        /// <summary>
        /// Reset is not offered; `ResetValue` below does nothing to match.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            // A combo value shows as its option name. When no option has that id, `GetOption`
            // returns a new `ComboBoxOption`, and if its `Name` is null the raw number is shown
            // instead.
            if (Param.Type == ParamType.ComboBox)
            {
                return GetOption(Param.Value).Name ?? Param.Value.ToString(CultureInfo.InvariantCulture);
            }
            // Non-combo values are shown through the measurement provider's label for the stored
            // value.
            return measurementProvider.GetLabel(Param.Value);
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
            // Guards against edits from callers that ignore the grid's read-only state, for
            // example when a view constraint has just turned off.
            if (IsReadOnly)
            {
                return;
            }

            float rawValue;
            if (!TryGetRawValue(value, out rawValue))
            {
                owner.MessageBoxDialog.ShowError("Please enter a valid value for " + Param.UsedName + ".", Strings.Error);
                return;
            }

            // An unchanged value skips validation, storing and refresh altogether.
            if (rawValue == Param.Value)
            {
                return;
            }

            // Results are handled in this order: Invalid is rejected, Warning needs a Yes,
            // UserApproval needs a Yes and rewrites the duplicates, and anything else is written
            // directly.
            IValidationResult<float, DriverModelParam> result = ValidateChange(rawValue);
            if (result.Result == ValidationResultType.Invalid)
            {
                string message = string.IsNullOrWhiteSpace(result.Message)
                    ? "This value is not valid for " + Param.UsedName + "."
                    : result.Message;
                owner.MessageBoxDialog.ShowError(message, Strings.Error);
                return;
            }

            if (result.Result == ValidationResultType.Warning)
            {
                // Any answer other than Yes leaves the parameter unchanged.
                DialogResult confirm = owner.MessageBoxDialog.ShowQuestionWithWarning(result.Message, Strings.Warning, cancelable: false);
                if (confirm != DialogResult.Yes)
                {
                    return;
                }

                SetRawValue(rawValue);
                owner.RequestRefresh();
                return;
            }

            // Each duplicate is set to the chosen default first and the new value is then written,
            // so all of them are stored together.
            if (result.Result == ValidationResultType.UserApproval)
            {
                // Lists every duplicate's name, for example " [A] [B]." for two duplicates.
                string message = "The following parameters have the same value and will be reset to default: ";
                foreach (DriverModelParam param in result.Duplicates)
                {
                    message += " [" + param.UsedName + "]";
                }
                message += ".";

                DialogResult confirm = owner.MessageBoxDialog.ShowQuestionWithWarning(message, Strings.Error, cancelable: false);
                if (confirm != DialogResult.Yes)
                {
                    return;
                }

                foreach (DriverModelParam param in result.Duplicates)
                {
                    param.Value = result.DefaultValue.Value;
                }
                SetRawValue(rawValue);
                owner.RequestRefresh();
                return;
            }

            // Reached for a Valid result. Every path that writes also calls `RequestRefresh`, so
            // dependent rows can update their read-only state.
            SetRawValue(rawValue);
            owner.RequestRefresh();
        }

        /// <summary>
        /// Returning false keeps the grid from showing any value as changed from its default.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Releases only the measurement provider that this descriptor created; the owner must call
        /// this method.
        /// </summary>
        public void Dispose()
        {
            measurementProvider.Dispose();
        }

        /// <summary>
        /// `RefreshProperties.All` makes the grid re-query all properties after an edit, which is
        /// what lets constraint-driven read-only states follow a change.
        /// </summary>
        private static Attribute[] BuildAttributes(DriverPropertyGridAdapter owner, int index, string category)
        {
            DriverModelParam param = owner.DriverModel.ConfigParams[index];
            List<Attribute> attributes = new List<Attribute>
            {
                new CategoryAttribute(category),
                new DisplayNameAttribute(GetDisplayName(param)),
                new DescriptionAttribute(param.ToolTipText ?? string.Empty),
                new ReadOnlyAttribute(IsParamReadOnly(owner, param)),
                new RefreshPropertiesAttribute(RefreshProperties.All)
            };
            return attributes.ToArray();
        }

        /// <summary>
        /// Non-combo names get the measurement unit in brackets appended. The temporary provider is
        /// disposed by the `using` block once the name is built.
        /// </summary>
        private static string GetDisplayName(DriverModelParam param)
        {
            if (param.Type == ParamType.ComboBox)
            {
                return param.UsedName;
            }

            using (DriverModelParamMeasurementUnitDataProvider measurementProvider = new DriverModelParamMeasurementUnitDataProvider(param))
            {
                return param.UsedName + measurementProvider.MeasurementUnit.NameWithBrackets();
            }
        }

        /// <summary>
        /// `rawValue` starts as the current value, so a failed parse leaves it unchanged. For
        /// combos, a case-insensitive name match wins first; otherwise the text must parse as a
        /// `ushort` that is an existing option id. For example, with ids {1, 2}, "2" succeeds,
        /// while "7" fails even though `rawValue` becomes 7.
        /// </summary>
        private bool TryGetRawValue(object value, out float rawValue)
        {
            rawValue = Param.Value;
            string text = value == null ? null : value.ToString();
            if (Param.Type == ParamType.ComboBox)
            {
                if (Param.Options == null)
                {
                    return false;
                }

                foreach (ComboBoxOption option in Param.Options)
                {
                    if (string.Equals(option.Name, text, StringComparison.OrdinalIgnoreCase))
                    {
                        rawValue = option.Id;
                        return true;
                    }
                }

                ushort optionId;
                if (ushort.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out optionId))
                {
                    rawValue = optionId;
                    return Param.Options.Any(option => option.Id == optionId);
                }
                return false;
            }

            float numeric;
            // Parsing with the current culture only decides whether the text is accepted. The
            // stored number comes from the measurement provider's conversion of the same text.
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out numeric))
            {
                return false;
            }

            rawValue = measurementProvider.GetValue(text);
            return true;
        }

        /// <summary>
        /// Matches by exact float equality between the option id and the stored value. With null
        /// options or no match, a new `ComboBoxOption` is returned instead of null.
        /// </summary>
        private ComboBoxOption GetOption(float value)
        {
            if (Param.Options != null)
            {
                foreach (ComboBoxOption option in Param.Options)
                {
                    if (option.Id == value)
                    {
                        return option;
                    }
                }
            }
            return new ComboBoxOption();
        }

        private bool IsConstraintEnabled()
        {
            return IsConstraintEnabled(owner, Param);
        }

        private static bool IsParamReadOnly(DriverPropertyGridAdapter owner, DriverModelParam param)
        {
            return param.ReadOnly || !IsConstraintEnabled(owner, param);
        }

        /// <summary>
        /// A missing or empty view constraint means always enabled. An unresolvable target means
        /// disabled. Otherwise the row is enabled only while the target's value is in
        /// `AcceptedValues`.
        /// </summary>
        private static bool IsConstraintEnabled(DriverPropertyGridAdapter owner, DriverModelParam param)
        {
            if (param.ViewConstraint != null && !param.ViewConstraint.IsEmpty())
            {
                DriverModelParam constraintTarget = GetConstraintTarget(owner, param);
                if (constraintTarget == null)
                {
                    return false;
                }

                return param.ViewConstraint.AcceptedValues.Contains(constraintTarget.Value);
            }

            return true;
        }

        /// <summary>
        /// An index outside the array returns null, which disables the row. A parameter whose name
        /// contains "Default IAT" is redirected to the first parameter whose name contains "Use IAT
        /// in Algorithm" when its explicit target is not already such a parameter; if none exists,
        /// the explicit target is kept.
        /// </summary>
        private static DriverModelParam GetConstraintTarget(DriverPropertyGridAdapter owner, DriverModelParam param)
        {
            if (param.ViewConstraint.ParamIndex < 0 || param.ViewConstraint.ParamIndex >= owner.DriverModel.ConfigParams.Length)
            {
                return null;
            }

            DriverModelParam explicitTarget = owner.DriverModel.ConfigParams[param.ViewConstraint.ParamIndex];
            if (IsDefaultIatParam(param) && !IsUseIatInAlgorithmParam(explicitTarget))
            {
                DriverModelParam algorithmToggle = owner.DriverModel.ConfigParams.ToArray()
                    .FirstOrDefault(IsUseIatInAlgorithmParam);
                if (algorithmToggle != null)
                {
                    return algorithmToggle;
                }
            }

            return explicitTarget;
        }

        private static bool IsDefaultIatParam(DriverModelParam param)
        {
            // A null name makes the comparison false, so the parameter never matches.
            return param.Name?.IndexOf("Default IAT", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static bool IsUseIatInAlgorithmParam(DriverModelParam param)
        {
            return param.Name?.IndexOf("Use IAT in Algorithm", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Writes the value, flags a required power cycle for parameters marked `RequiresReset`,
        /// and then stores the whole driver model.
        /// </summary>
        private void SetRawValue(float value)
        {
            Param.Value = value;
            if (Param.RequiresReset)
            {
                owner.ApplicationModel.PowerCycleRequired = true;
            }
            owner.DriverModel.Store();
        }

        /// <summary>
        /// Checks run in this order: duplicates (only when `CheckDuplicates` is on), then the
        /// inclusive Min/Max range, then the relation validator. Once a duplicate is found, that
        /// block always returns, so the range and relation checks are skipped.
        /// </summary>
        private IValidationResult<float, DriverModelParam> ValidateChange(float newValue)
        {
            ConfigValidationOptions validation = owner.DriverModel.ConfigValidation;
            if (validation != null && validation.CheckDuplicates)
            {
                bool foundDuplicate = false;
                List<DriverModelParam> duplicates = new List<DriverModelParam>();
                DriverModelParam[] configParams = owner.DriverModel.ConfigParams.ToArray();
                foreach (DriverModelParam configParam in configParams)
                {
                    if (configParam == Param)
                    {
                        continue;
                    }

                    // A parameter with a null validation group never counts as a duplicate, and
                    // values must be exactly equal.
                    if (configParam.ValidationGroup?.Equals(Param?.ValidationGroup) == true &&
                        configParam.Value == newValue)
                    {
                        foundDuplicate = true;
                        duplicates.Add(configParam);
                    }
                }

                if (foundDuplicate)
                {
                    // Exceptions are tried in list order and the first applicable one decides. An
                    // `AllowMultipleDuplicates` with a limit of 3 accepts two existing duplicates
                    // but rejects three, since 3 <= 3.
                    foreach (Validation<float> validationRule in validation.Exceptions)
                    {
                        AllowMultipleDuplicates<float> allowMultiple = validationRule as AllowMultipleDuplicates<float>;
                        if (allowMultiple != null)
                        {
                            if (!string.IsNullOrWhiteSpace(allowMultiple.Group) &&
                                !allowMultiple.Group.Equals(Param.ValidationGroup))
                            {
                                continue;
                            }

                            if (allowMultiple.Value <= duplicates.Count())
                            {
                                return new ValidationResult<float, DriverModelParam>(ValidationResultType.Invalid,
                                    "There is a maximum of " + allowMultiple.Value + " configuration items already set to the same value.");
                            }

                            return new ValidationResult<float, DriverModelParam>(ValidationResultType.Valid);
                        }

                        AllowIndex<float> allowIndex = validationRule as AllowIndex<float>;
                        if (allowIndex != null)
                        {
                            // An index exception applies only to this descriptor's own index,
                            // optionally limited to a group.
                            if (allowIndex.Value != index ||
                                (!string.IsNullOrWhiteSpace(allowIndex.Group) && !allowIndex.Group.Equals(Param.ValidationGroup)))
                            {
                                continue;
                            }

                            return new ValidationResult<float, DriverModelParam>(ValidationResultType.Valid);
                        }

                        AllowValue<float> allowValue = validationRule as AllowValue<float>;
                        if (allowValue != null && allowValue.Value == newValue &&
                            (string.IsNullOrWhiteSpace(allowValue.Group) || allowValue.Group.Equals(Param.ValidationGroup)))
                        {
                            return new ValidationResult<float, DriverModelParam>(ValidationResultType.Valid);
                        }
                    }

                    // If several defaults qualify, the last global one and the last one matching
                    // this group win, because later entries overwrite earlier ones.
                    DefaultValue<float> groupDefault = null;
                    DefaultValue<float> globalDefault = null;
                    foreach (DefaultValue<float> defaultValue in validation.DefaultValues)
                    {
                        if (string.IsNullOrWhiteSpace(defaultValue.Group))
                        {
                            globalDefault = defaultValue;
                        }
                        else if (defaultValue.Group.Equals(Param.ValidationGroup))
                        {
                            groupDefault = defaultValue;
                        }
                    }

                    // Setting a parameter to a default value is always allowed, whatever the
                    // duplicates.
                    if ((groupDefault != null && groupDefault.Value == newValue) ||
                        (globalDefault != null && globalDefault.Value == newValue))
                    {
                        return new ValidationResult<float, DriverModelParam>(ValidationResultType.Valid);
                    }

                    // A group default is preferred over the global one as the value that
                    // duplicates are reset to.
                    if (groupDefault != null)
                    {
                        return new ValidationResult<float, DriverModelParam>(ValidationResultType.UserApproval, duplicates, groupDefault);
                    }

                    if (globalDefault != null)
                    {
                        return new ValidationResult<float, DriverModelParam>(ValidationResultType.UserApproval, duplicates, globalDefault);
                    }

                    // No default is available, so the change is rejected without a message and
                    // `SetValue` shows its generic text.
                    return new ValidationResult<float, DriverModelParam>(ValidationResultType.Invalid);
                }
            }

            if (Param.CheckRange)
            {
                if (newValue < Param.Min || newValue > Param.Max)
                {
                    return new ValidationResult<float, DriverModelParam>(
                        ValidationResultType.Invalid,
                        string.Format(Strings.ConfigValidationErrorMessageStart, Param.Name, Param.Min, Param.Max));
                }
            }

            // The lookup resolves other driver models by id through the application model and
            // yields null if any link is missing. A null result means the validator has no
            // objection.
            IValidationResult<float, DriverModelParam> relationResult =
                DriverConfigRelationValidator.Validate(
                    owner.DriverModel,
                    index,
                    newValue,
                    id => owner.ApplicationModel?.DeviceDataModel?.GetDriverModel(id));
            if (relationResult != null)
            {
                return relationResult;
            }

            return new ValidationResult<float, DriverModelParam>(ValidationResultType.Valid);
        }
    }

    /// <summary>
    /// Marks the values as exclusive standard values, so the grid offers a drop-down of option
    /// names. Names are captured once at construction, and null options give an empty list.
    /// </summary>
    internal sealed class DriverComboOptionTypeConverter : TypeConverter
    {
        private readonly string[] optionNames;

        public DriverComboOptionTypeConverter(ComboBoxOption[] options)
        {
            optionNames = (options ?? new ComboBoxOption[0])
                .Select(option => option.Name)
                .ToArray();
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(optionNames);
        }
    }
}
