/*
 * Exposes one output slot of a driver as a widget model: its display name, visibility, current
 * data-link id and the data links to choose from. The constructor reads the initial id, visibility
 * and choices from the driver and device data, then follows later id changes through the driver's
 * array change event. SetValue writes an id back into the driver's array and calls Store.
 * ValidateChange checks a proposed id against the other slots for duplicates.
 */
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Driver.Input;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLAVIK.UI.Model.Widgets.Driver.DriverParam
{
    public class OutputDataLinkParamWidgetModel : DriverParamWidgetModel<ushort>, IDataLinkParamWidgetModel
    {
        public string Name
        {
            get
            {
                // Gives null when no driver model is set.
                return DriverModel?.OutputNames[Index];
            }
        }

        private bool visible;
        public bool Visible { get { return visible; } protected set { SetProperty(ref visible, value); } }

        private DataLinkModel[] items;
        public DataLinkModel[] Items { get { return items; } protected set { SetProperty(ref items, value); } }

        public OutputDataLinkParamWidgetModel(IApplicationModel applicationModel, DriverModel driverModel, int index) : base(applicationModel, driverModel, index)
        {
            Value = DriverModel.OutputLinkIds[Index];
            Visible = true;
            // Visibility defaults to true and is overridden by configs whose Index matches; if
            // several match, the last one in the list decides.
            foreach (var x in DriverModel.OutputConfigs)
            {
                if (x.Index == index)
                {
                    Visible = x.Visible;
                }
            }

            // Items is a snapshot taken once here, so data links added to the device later do not
            // appear unless Items is reassigned.
            Items = ApplicationModel.DeviceDataModel.AllDataLinks.Values.ToArray();

            DriverModel.OutputLinkIds.ArrayValuesChanged += OnOutputLinkIdsArrayValuesChanged;
        }

        /// <summary>
        /// Only the first change entry for this slot's index is applied; entries for other slots
        /// are ignored.
        /// </summary>
        protected void OnOutputLinkIdsArrayValuesChanged(object sender, ArrayValuesChangedEventArgs<ushort> e)
        {
            foreach (var v in e.Values)
            {
                if (v.Index == Index)
                {
                    Value = v.NewValue;
                    break;
                }
            }
        }

        /// <summary>
        /// Linear search over Items by Id; returns the first match, or null if no item has that id.
        /// </summary>
        public DataLinkModel GetDataLinkModel(ushort value)
        {
            DataLinkModel result = null;
            foreach (DataLinkModel x in Items)
            {
                if (x.Id == value)
                {
                    result = x;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Passing null throws NullReferenceException when Id is read.
        /// </summary>
        public void SetValue(DataLinkModel value)
        {
            DriverModel.OutputLinkIds[Index] = value.Id;
            DriverModel.Store();
        }

        public void SetValue(ushort value)
        {
            DriverModel.OutputLinkIds[Index] = value;
            DriverModel.Store();
        }

        /// <summary>
        /// Out-of-range indexes are ignored without an error, and index is unsigned, so it cannot
        /// be negative. Unlike SetValue, this can write any slot, not just this one.
        /// </summary>
        public void SetValueAt(ushort index, ushort value)
        {
            if (index < DriverModel.OutputLinkIds.Length)
            {
                DriverModel.OutputLinkIds[index] = value;
                DriverModel.Store();
            }
        }

        /// <summary>
        /// Returns Valid when there are no options, duplicate checking is off, or no other slot
        /// holds newValue. Example: with OutputLinkIds [5, 7, 5], Index 0 and newValue 7, slot 1 is
        /// a duplicate, giving [(1, name of slot 1)]. An ungrouped AllowIndex for 0 or AllowValue
        /// for 7 then yields Valid. Otherwise an ungrouped default of 7 yields Valid, a different
        /// default yields UserApproval carrying that default, and no default yields Invalid.
        /// </summary>
        public IValidationResult<ushort, Tuple<ushort, string>> ValidateChange(ushort newValue)
        {
            DataLinkValidationOptions options = DriverModel.OutputValidation;
            if (options != null)
            {
                if (options.CheckDuplicates)
                {
                    bool duplicatesFound = false;
                    List<Tuple<ushort, string>> duplicates = new List<Tuple<ushort, string>>();
                    for (int i = 0; i < DriverModel.OutputLinkIds.Length; ++i)
                    {
                        // The slot's own index is skipped, so keeping the same id never counts as
                        // a duplicate of itself.
                        if (i != Index && DriverModel.OutputLinkIds[i] == newValue)
                        {
                            duplicatesFound = true;
                            duplicates.Add(new Tuple<ushort, string>((ushort)i, DriverModel.OutputNames[i]));
                        }
                    }
                    if (duplicatesFound)
                    {
                        // Only exceptions with a blank Group apply; grouped ones are passed over.
                        foreach (var exceptions in options.Exceptions)
                        {
                            if (exceptions is AllowIndex<ushort> ai)
                            {
                                if (ai.Value == Index && string.IsNullOrWhiteSpace(ai.Group))
                                {
                                    return new ValidationResult<ushort, Tuple<ushort, string>>(ValidationResultType.Valid);
                                }
                            }
                            else if (exceptions is AllowValue<ushort> av)
                            {
                                if (av.Value == newValue && string.IsNullOrWhiteSpace(av.Group))
                                {
                                    return new ValidationResult<ushort, Tuple<ushort, string>>(ValidationResultType.Valid);
                                }
                            }
                        }
                        DefaultValue<ushort> dv = null;

                        // The last ungrouped default wins, and one that is not a
                        // DefaultValue<ushort> resets dv to null through the as cast.
                        foreach (var def in options.DefaultValues)
                        {
                            if (string.IsNullOrWhiteSpace(def.Group))
                            {
                                dv = def as DefaultValue<ushort>;
                            }
                        }
                        
                        // When dv is null, the lifted comparison is false, so control falls to the
                        // later branches.
                        if (dv?.Value == newValue)
                        {
                            return new ValidationResult<ushort, Tuple<ushort, string>>(ValidationResultType.Valid);
                        }
                        else if (dv != null)
                        {
                            return new ValidationResult<ushort, Tuple<ushort, string>>(ValidationResultType.UserApproval, duplicates, dv);
                        }
                        else
                        {
                            return new ValidationResult<ushort, Tuple<ushort, string>>(ValidationResultType.Invalid, Strings.DuplicatesNotAllowed, duplicates);
                        }
                    }
                }
            }
            return new ValidationResult<ushort, Tuple<ushort, string>>(ValidationResultType.Valid);
        }
    }
}
