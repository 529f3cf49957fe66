/*
 * Wraps one float configuration item of a driver so the UI can show, validate and store it. The
 * constructor binds the item at Index in DriverModel.ConfigParams and subscribes to its
 * PropertyChanged, so Value follows the model whichever side changes it. ValidateChange checks a
 * proposed value in a fixed order: duplicates within the item's validation group, then the item's
 * own range, then cross-item rules from DriverConfigRelationValidator. SetValue writes the item,
 * raises the application's power-cycle flag when the item requires a reset, and persists the
 * driver. Callers are expected to validate before setting, because SetValue does no checking of
 * its own.
 */
using System;
using System.Linq;

using FENLAVIK.Models.Data.Driver;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Widgets.Driver.DriverParam
{
    /// <summary>
    /// View model for a configurable driver parameter.
    /// </summary>
    public class ConfigParamWidgetModel : DriverParamWidgetModel<float>, IConfigParamWidgetModel
    {
        /// <summary>
        /// Config parameter model.
        /// </summary>
        public DriverModelParam Param { get; protected set; }

        /// <summary>
        /// Other config parameter model used as a constraint.
        /// </summary>
        public DriverModelParam ConstraintParam { get; protected set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="applicationModel"></param>
        /// <param name="driverModel"></param>
        /// <param name="index"></param>
        public ConfigParamWidgetModel(IApplicationModel applicationModel, DriverModel driverModel, int index) : base(applicationModel, driverModel, index)
        {
            // Index must be inside ConfigParams; the base constructor has already stored it.
            Param = DriverModel.ConfigParams[Index];
            // Seeds Value from the stored item so the widget starts in step with the model before
            // any change event arrives.
            Value = DriverModel.ConfigParams[Index].Value;
            // A view constraint names another item by its index in the same ConfigParams array; it
            // resolves to that item, or ConstraintParam stays null when there is no constraint.
            var viewConstraint = Param.ViewConstraint;
            if (viewConstraint != null)
            {
                ConstraintParam = DriverModel.ConfigParams[viewConstraint.ParamIndex];
            }
            // The subscription lets changes made elsewhere, such as a reload or another widget,
            // reach this widget's Value.
            Param.PropertyChanged += OnParamPropertyChanged;
        }

        /// <summary>
        /// Properties changed in underlying model.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnParamPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Only "Value" changes are mirrored, and only when they differ, so an echo of this
            // widget's own write raises no second notification.
            if (e.PropertyName.Equals("Value") && this.Value != (float)e.NewValue)
            {
                this.Value = (float)e.NewValue;
            }
        }

        /// <summary>
        /// Set parameter value.
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(float value)
        {
            // Value is not assigned here; it follows the model through OnParamPropertyChanged when
            // the item reports the change.
            Param.Value = value;
            // The flag is only ever set to true here, never cleared, so one reset-requiring change
            // keeps it set for the application.
            if (Param.RequiresReset)
            {
                ApplicationModel.PowerCycleRequired = true;
            }
            // Persists the whole driver after every single-item change.
            DriverModel.Store();
        }

        /// <summary>
        /// Get the option with the corresponding value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual ComboBoxOption GetOption(float value)
        {
            // Picks the first option whose Id equals the value exactly, with float equality, so an
            // option listed as 2 matches 2f but not 2.0001f.
            foreach (var it in Param.Options)
            {
                if (it.Id == value)
                {
                    return it;
                }
            }
            // No matching option gives the type's default.
            return default;
        }

        /// <summary>
        /// Validate a change in param value.
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public virtual IValidationResult<float, DriverModelParam> ValidateChange(float newValue)
        {
            var options = DriverModel.ConfigValidation;
            // Duplicate checking is opt-in per driver; without ConfigValidation or with
            // CheckDuplicates off, the code goes straight to the range check.
            if (options != null && options.CheckDuplicates)
            {
                var hasDuplicates = false;
                var duplicateParams = new System.Collections.Generic.List<DriverModelParam>();
                // Compares by reference so this item is never counted as its own duplicate, even
                // when another item holds an equal value.
                foreach (var param in DriverModel.ConfigParams.ToArray())
                {
                    if (!ReferenceEquals(param, Param))
                    {
                        // Items count as duplicates only when their ValidationGroup equals this
                        // item's and their stored value equals the proposed one; an item with no
                        // group never matches.
                        if (param.ValidationGroup?.Equals(Param?.ValidationGroup) == true && param.Value == newValue)
                        {
                            hasDuplicates = true;
                            duplicateParams.Add(param);
                        }
                    }
                }
                // Every path inside this block returns, so when a duplicate exists the range and
                // relation checks below are never reached.
                if (hasDuplicates)
                {
                    // Exceptions are tried in list order, and the first one that applies decides
                    // the result outright.
                    foreach (var except in options.Exceptions)
                    {
                        if (except is AllowMultipleDuplicates<float> multipleExcept)
                        {
                            // A grouped AllowMultipleDuplicates applies only to its own group; an
                            // ungrouped one applies to every group.
                            if (!string.IsNullOrWhiteSpace(multipleExcept.Group) && !multipleExcept.Group.Equals(Param.ValidationGroup))
                            {
                                continue;
                            }
                            // Value is the total allowed and the count excludes this item: with
                            // Value 2, one other duplicate is accepted (2 items in all), while two
                            // others are rejected.
                            if (multipleExcept.Value <= duplicateParams.Count())
                            {
                                return new ValidationResult<float, DriverModelParam>(ValidationResultType.Invalid, "There is a maximum of " + multipleExcept.Value + " configuration items already set to the same value.");
                            }
                            return new ValidationResult<float, DriverModelParam>(ValidationResultType.Valid);
                        }
                        else if (except is AllowIndex<float> indexExcept)
                        {
                            // AllowIndex exempts one item position, optionally only within its
                            // group.
                            if (indexExcept.Value != this.Index || (!string.IsNullOrWhiteSpace(indexExcept.Group) && !indexExcept.Group.Equals(Param.ValidationGroup)))
                            {
                                continue;
                            }
                            return new ValidationResult<float, DriverModelParam>(ValidationResultType.Valid);
                        }
                        else if (except is AllowValue<float> valueExcept)
                        {
                            // AllowValue exempts one value; when the value matches but the group
                            // differs, the loop simply carries on.
                            if (valueExcept.Value != newValue)
                            {
                                continue;
                            }
                            if (string.IsNullOrWhiteSpace(valueExcept.Group) || valueExcept.Group.Equals(Param.ValidationGroup))
                            {
                                return new ValidationResult<float, DriverModelParam>(ValidationResultType.Valid);
                            }
                        }
                    }
                    // When several defaults share the same scope, the last one listed wins.
                    DefaultValue<float> defaultValue = null;
                    DefaultValue<float> groupDefaultValue = null;
                    foreach (var def in DriverModel.ConfigValidation.DefaultValues)
                    {
                        if (string.IsNullOrWhiteSpace(def.Group))
                        {
                            defaultValue = def;
                        }
                        else if (def.Group.Equals(Param.ValidationGroup))
                        {
                            groupDefaultValue = def;
                        }
                    }
                    // Choosing a default value is always accepted, even if other items already
                    // hold it.
                    if ((groupDefaultValue != null && groupDefaultValue.Value == newValue) || (defaultValue != null && defaultValue.Value == newValue))
                    {
                        return new ValidationResult<float, DriverModelParam>(ValidationResultType.Valid);
                    }
                    else if (groupDefaultValue != null)
                    {
                        // The group default is preferred; the result carries the clashing items
                        // and the default to the caller for a decision.
                        return new ValidationResult<float, DriverModelParam>(ValidationResultType.UserApproval, duplicateParams, groupDefaultValue);
                    }
                    else if (defaultValue != null)
                    {
                        return new ValidationResult<float, DriverModelParam>(ValidationResultType.UserApproval, duplicateParams, defaultValue);
                    }
                    // Neither an exception nor a default applies, so the duplicate is rejected
                    // with no message.
                    return new ValidationResult<float, DriverModelParam>(ValidationResultType.Invalid);
                }
            }

            // Min and Max are inclusive: with Min 0 and Max 100, both 0 and 100 pass and 100.5
            // fails.
            if (Param.CheckRange)
            {
                if (newValue < Param.Min || newValue > Param.Max)
                {
                    return new ValidationResult<float, DriverModelParam>(ValidationResultType.Invalid, string.Format(Strings.ConfigValidationErrorMessageStart, Param.Name, Param.Min, Param.Max));
                }
            }

            // A null relation result means the driver has no cross-item objection.
            var relationResult = DriverConfigRelationValidator.Validate(DriverModel, Index, newValue, LookupDriver);
            if (relationResult != null)
            {
                return relationResult;
            }

            return new ValidationResult<float, DriverModelParam>(ValidationResultType.Valid);
        }

        /// <summary>
        /// Resolves another driver by its ecu id, for the checks that span more than one part on an engine.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private DriverModel LookupDriver(ushort id)
        {
            // Returns null when no application or device data model is available; the relation
            // checks then skip the rules that span more than one driver.
            return ApplicationModel?.DeviceDataModel?.GetDriverModel(id);
        }
    }
}
