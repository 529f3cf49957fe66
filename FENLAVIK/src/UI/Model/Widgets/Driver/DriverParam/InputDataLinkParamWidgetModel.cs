/*
 * Wraps one input link of a driver, the id of the data link that feeds the input at Index, so the
 * UI can list candidate links, validate a choice and store it. The constructor reads the stored
 * id, decides visibility from the driver's input configs, and fills Items with the selectable
 * links, restricted to raw ADC links for the ADC driver. It then subscribes to the InputLinkIds
 * array's change event, so Value follows every write, including this widget's own SetValue calls.
 * ValidateChange applies the driver's duplicate rules across all inputs; unlike config items,
 * inputs have no range or relation checks.
 */
using System;
using System.Linq;

using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Driver.Input;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Widgets.Driver.DriverParam
{
    /// <summary>
    /// View model for a driver's input links.
    /// </summary>
    public class InputDataLinkParamWidgetModel : DriverParamWidgetModel<ushort>, IDataLinkParamWidgetModel
    {
        /// <summary>
        /// Id of the ADC driver.
        /// </summary>
        private const ushort AdcDriverId = 8197;

        /// <summary>
        /// Controls widget visibility in UI.
        /// </summary>
        private bool visible = false;

        /// <summary>
        /// All data link items selectable in the drop down list.
        /// </summary>
        private DataLinkModel[] items = null;

        /// <summary>
        /// The name of the input.
        /// </summary>
        public string Name => DriverModel?.InputNames[Index];

        /// <summary>
        /// Widget visible in UI.
        /// </summary>
        public bool Visible
        {
            get => visible;
            protected set => SetProperty(ref visible, value);
        }

        /// <summary>
        /// All data link items selectable in the drop down list.
        /// </summary>
        public DataLinkModel[] Items
        {
            get => items;
            protected set => SetProperty(ref items, value);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="driverModel"></param>
        /// <param name="index"></param>
        public InputDataLinkParamWidgetModel(IApplicationModel applicationModel, DriverModel driverModel, int index) : base(applicationModel, driverModel, index)
        {
            // Seeds Value from the stored link id before any change event arrives.
            this.Value = DriverModel.InputLinkIds[Index];
            // Inputs are visible unless an input config for this index says otherwise.
            Visible = true;
            if (DriverModel.InputConfigs != null)
            {
                foreach (var it in DriverModel.InputConfigs)
                {
                    // Every config with this index is applied, so the last matching entry decides.
                    if (it.Index == index)
                    {
                        Visible = it.Visible;
                    }
                }
            }
            // Only the ADC driver narrows the list; every other driver is offered all known data
            // links.
            if (driverModel.Id == AdcDriverId)
            {
                // Items is a snapshot taken at construction; links added to the device later do
                // not appear.
                Items = ApplicationModel.DeviceDataModel.AllDataLinks.Values.Where(it => it.DataTypeSet == DataType.ADCRaw).ToArray();
            }
            else
            {
                Items = ApplicationModel.DeviceDataModel.AllDataLinks.Values.ToArray();
            }
            // The subscription lets writes from any source reach this widget's Value.
            DriverModel.InputLinkIds.ArrayValuesChanged += OnInputLinkIdsArrayValuesChanged;
        }


        /// <summary>
        /// InputLinkIds array changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnInputLinkIdsArrayValuesChanged(object sender, ArrayValuesChangedEventArgs<ushort> e)
        {
            foreach (var it in e.Values)
            {
                // Only the entry for this input that really differs is applied; the return stops
                // after the first one.
                if (it.Index == Index && val != it.NewValue)
                {
                    Value = it.NewValue;
                    return;
                }
            }
        }

        /// <summary>
        /// Get the data link model with the value.
        /// </summary>
        /// <param name="value"></param>
        public DataLinkModel GetDataLinkModel(ushort value)
        {
            // A linear search over Items; null when the id is not among the selectable links, for
            // example a non-ADC link on the ADC driver.
            DataLinkModel item = null;
            foreach (var it in Items)
            {
                if (it.Id == value)
                {
                    item = it;
                    break;
                }
            }
            return item;
        }

        /// <summary>
        /// Set the value.
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(DataLinkModel value)
        {
            // Value is not set here; it follows through the array change event. The whole driver
            // is persisted after each write.
            DriverModel.InputLinkIds[Index] = value.Id;
            DriverModel.Store();
        }

        /// <summary>
        /// Set the value.
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(ushort value)
        {
            // Stores the raw id without checking that it is among Items.
            DriverModel.InputLinkIds[Index] = value;
            DriverModel.Store();
        }

        /// <summary>
        /// Set another input to a value.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public void SetValueAt(ushort index, ushort value)
        {
            // An index beyond the array is ignored silently, without storing anything.
            if (index < DriverModel.InputLinkIds.Length)
            {
                DriverModel.InputLinkIds[index] = value;
                DriverModel.Store();
            }
        }

        /// <summary>
        /// Validate an input change.
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public IValidationResult<ushort, Tuple<ushort, string>> ValidateChange(ushort newValue)
        {
            // Duplicate checking is opt-in; without InputValidation or with CheckDuplicates off,
            // every value is accepted.
            var validation = DriverModel.InputValidation;
            if (validation != null && validation.CheckDuplicates)
            {
                var hasDuplicates = false;
                var duplicateParams = new System.Collections.Generic.List<Tuple<ushort, string>>();
                // Scans every other input; each clash is recorded with its index and input name
                // for the result.
                for (var i = 0; i < DriverModel.InputLinkIds.Length; i++)
                {
                    if (i != Index && DriverModel.InputLinkIds[i] == newValue)
                    {
                        hasDuplicates = true;
                        duplicateParams.Add(new Tuple<ushort, string>((ushort)i, DriverModel.InputNames[i]));
                    }
                }
                if (hasDuplicates)
                {
                    // Only AllowIndex and AllowValue act here, tried in list order, and the first
                    // that applies makes the change valid.
                    foreach (var except in validation.Exceptions)
                    {
                        if (except is AllowIndex<ushort> indexExcept)
                        {
                            // Grouped exceptions are passed over, because inputs have no
                            // validation groups.
                            if (indexExcept.Value != this.Index || !string.IsNullOrWhiteSpace(indexExcept.Group))
                            {
                                continue;
                            }
                            return new ValidationResult<ushort, Tuple<ushort, string>>(ValidationResultType.Valid);
                        }
                        else if (except is AllowValue<ushort> valueExcept)
                        {
                            // AllowValue exempts one link id, for example an id meaning no link,
                            // if the configuration lists one.
                            if (valueExcept.Value != newValue || !string.IsNullOrWhiteSpace(valueExcept.Group))
                            {
                                continue;
                            }
                            return new ValidationResult<ushort, Tuple<ushort, string>>(ValidationResultType.Valid);
                        }
                    }
                    // Only ungrouped defaults count; when several exist, the last one wins.
                    DefaultValue<ushort> defaultValue = null;
                    foreach (var def in DriverModel.InputValidation.DefaultValues)
                    {
                        if (string.IsNullOrWhiteSpace(def.Group))
                        {
                            defaultValue = def;
                        }
                    }
                    // With no default the lifted comparison is false, so the code falls through to
                    // the later branches.
                    if (defaultValue?.Value == newValue)
                    {
                        return new ValidationResult<ushort, Tuple<ushort, string>>(ValidationResultType.Valid);
                    }
                    else if (defaultValue != null)
                    {
                        // A default exists but differs: the clashing inputs and the default go to
                        // the caller for approval.
                        return new ValidationResult<ushort, Tuple<ushort, string>>(ValidationResultType.UserApproval, duplicateParams, defaultValue);
                    }
                    else
                    {
                        // Without a default, the duplicate is rejected and the clashing inputs are
                        // listed.
                        return new ValidationResult<ushort, Tuple<ushort, string>>(ValidationResultType.Invalid, Strings.DuplicatesNotAllowed, duplicateParams);
                    }
                }
            }
            // Reached when checking is off or no other input holds the value.
            return new ValidationResult<ushort, Tuple<ushort, string>>(ValidationResultType.Valid);
        }
    }
}
