/*
 * Checks rules that tie several configuration items of one driver, or of several drivers,
 * together, which a single item's range cannot express. Validate picks a rule set from the driver
 * Id: idle duty ordering, the engine trigger's crank and cam patterns, or the per-cylinder phasing
 * of the ignition and injection drivers. Items are found by name with IndexOf and read through
 * ValueAt, which substitutes the proposed value at the changing index, so each rule sees the
 * configuration as it would look after the change. A null result means no objection; Invalid
 * rejects the change, and Warning carries a question for the user to confirm. The trigger and
 * phasing rules reach the other drivers through an optional lookup delegate and are skipped when
 * it is missing.
 */
using System;
using System.Globalization;

using FENLAVIK.Models.Data.Driver;

namespace FENLAVIK.UI.Model.Widgets.Driver.DriverParam
{
    /// <summary>
    /// Validation of combinations of configuration items where one item is checkable on its own but another item is involved.
    /// </summary>
    internal static class DriverConfigRelationValidator
    {
        /// <summary>
        /// Ids compared against DriverModel.Id in Validate and passed to the lookup delegate.
        /// </summary>
        private const ushort IdleDriverId = 8198;
        private const ushort EngineDriverId = 8222;
        private const ushort IgnitionDriverId = 8223;
        private const ushort InjectionDriverId = 8192;

        /// <summary>
        /// Item names are matched case-insensitively, so "mode" would also match.
        /// </summary>
        private const string Mode = "Mode";

        /// <summary>
        /// The four duty items checked together by ValidateIdleDuties.
        /// </summary>
        private const string PwmMinDuty = "PWM Min Duty";
        private const string PwmMaxDuty = "PWM Max Duty";
        private const string ClMinDuty = "CL Min Duty";
        private const string ClMaxDuty = "CL Max Duty";

        /// <summary>
        /// The engine driver's items; CamSyncAfterRpm is optional and its rule is skipped when the
        /// driver lacks it.
        /// </summary>
        private const string TriggerPattern = "Trigger Pattern";
        private const string CamAPattern = "Cam A Pattern";
        private const string CamSyncAfterRpm = "Cam Sync After RPM";

        /// <summary>
        /// FuelingMode is the injection driver's mode item, while ignition uses Mode.
        /// </summary>
        private const string FuelingMode = "Fueling Mode";
        private const string NissanSrOption = "Nissan SR";
        private const string FullySequentialFuelingOption = "Fully Seq";

        /// <summary>
        /// Idle valve mode value for closed loop.
        /// </summary>
        private const float ClosedLoopMode = 1f;

        /// <summary>
        /// The ignition modes which put a firing angle on each cylinder.
        /// </summary>
        private static readonly string[] PhasedIgnitionOptions = { "Wasted Spark", "Wasted Spark - COPS", "Fully Sequential" };

        /// <summary>
        /// Validates a change to one configuration item against the other items on the same driver.
        /// </summary>
        /// <param name="driverModel"></param>
        /// <param name="index"></param>
        /// <param name="newValue"></param>
        /// <param name="driverLookup"></param>
        /// <returns></returns>
        public static IValidationResult<float, DriverModelParam> Validate(DriverModel driverModel, int index, float newValue, Func<ushort, DriverModel> driverLookup = null)
        {
            // Null means no objection, the same as a driver with no relation rules.
            if (driverModel == null)
            {
                return null;
            }
            // Any driver Id not listed below gets no cross-item checks.
            switch (driverModel.Id)
            {
                case IdleDriverId:
                    return ValidateIdleDuties(driverModel, index, newValue);
                case EngineDriverId:
                    return ValidateEngineTrigger(driverModel, index, newValue, driverLookup);
                case InjectionDriverId:
                // Injection and ignition share one rule; ValidateCylinderPhasing tells them apart
                // by Id.
                case IgnitionDriverId:
                    return ValidateCylinderPhasing(driverModel, index, newValue, driverLookup);
                default:
                    return null;
            }
        }

        /// <summary>
        /// When Mode is Closed Loop, a closed loop operating range which is empty means the controller never has
        /// anything to hold the position on.
        /// </summary>
        /// <param name="driverModel"></param>
        /// <param name="index"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        private static IValidationResult<float, DriverModelParam> ValidateIdleDuties(DriverModel driverModel, int index, float newValue)
        {
            // Each lookup gives -1 when the driver has no item of that name.
            var modeIndex = IndexOf(driverModel, Mode);
            var pwmMinIndex = IndexOf(driverModel, PwmMinDuty);
            var pwmMaxIndex = IndexOf(driverModel, PwmMaxDuty);
            var clMinIndex = IndexOf(driverModel, ClMinDuty);
            var clMaxIndex = IndexOf(driverModel, ClMaxDuty);
            // If any of the five items is missing, the rule is skipped rather than guessed.
            if (modeIndex < 0 || pwmMinIndex < 0 || pwmMaxIndex < 0 || clMinIndex < 0 || clMaxIndex < 0)
            {
                return null;
            }
            // Only a change to one of the four duty items is checked here; a change to Mode alone
            // gets no duty check from this rule.
            if (index != pwmMinIndex && index != pwmMaxIndex && index != clMinIndex && index != clMaxIndex)
            {
                return null;
            }
            // Mode is compared exactly with ClosedLoopMode; any other mode value skips the duty
            // rule.
            if (ValueAt(driverModel, modeIndex, index, newValue) != ClosedLoopMode)
            {
                // on/off - duties are not involved.
                return null;
            }

            // ValueAt puts the proposed value in place of the one being changed: proposing CL Max
            // 95 with stored PWM Max 90 checks 95 against 90.
            var pwmMin = ValueAt(driverModel, pwmMinIndex, index, newValue);
            var pwmMax = ValueAt(driverModel, pwmMaxIndex, index, newValue);
            var clMin = ValueAt(driverModel, clMinIndex, index, newValue);
            var clMax = ValueAt(driverModel, clMaxIndex, index, newValue);

            // Equal bounds count as inverted, so CL Min 50 with CL Max 50 is rejected, and this
            // hard error is reported before either warning.
            if (clMin >= clMax)
            {
                return Invalid(string.Format(CultureInfo.CurrentCulture, "{0} ({1}) must be below {2} ({3}). With the pair inverted the ECU gives closed loop the whole {4} to {5} range instead.", ClMinDuty, Format(clMin), ClMaxDuty, Format(clMax), Format(pwmMin), Format(pwmMax)));
            }
            // With PWM Max 90 and CL Max 95, this returns a warning, not an error, so the user may
            // still store 95.
            if (clMax > pwmMax)
            {
                return Warning(string.Format(CultureInfo.CurrentCulture, "{0} ({1}) is above {2} ({3}). The ECU stores {1} but holds closed loop to {3}, because the valve cannot be driven past its {2}.\r\n\r\nSet it anyway?", ClMaxDuty, Format(clMax), PwmMaxDuty, Format(pwmMax)));
            }
            // Checked only once the pair is ordered and the maximum is within range; just the
            // first problem found is reported.
            if (clMin < pwmMin)
            {
                return Warning(string.Format(CultureInfo.CurrentCulture, "{0} ({1}) is below {2} ({3}). The ECU stores {1} but holds closed loop to {3}, because the valve cannot be driven below its {2}.\r\n\r\nSet it anyway?", ClMinDuty, Format(clMin), PwmMinDuty, Format(pwmMin)));
            }

            return null;
        }

        /// <summary>
        /// With the nissan sr pattern the crank and cam tracks have to agree, and the cam sync rpm gate has to be off.
        /// </summary>
        /// <param name="driverModel"></param>
        /// <param name="index"></param>
        /// <param name="newValue"></param>
        /// <param name="driverLookup"></param>
        /// <returns></returns>
        private static IValidationResult<float, DriverModelParam> ValidateEngineTrigger(DriverModel driverModel, int index, float newValue, Func<ushort, DriverModel> driverLookup)
        {
            // Trigger and cam items are required, while the sync RPM item may be missing.
            var triggerIndex = IndexOf(driverModel, TriggerPattern);
            var camIndex = IndexOf(driverModel, CamAPattern);
            var syncRpmIndex = IndexOf(driverModel, CamSyncAfterRpm);
            if (triggerIndex < 0 || camIndex < 0)
            {
                return null;
            }
            // Changes to any other engine item skip this rule.
            if (index != triggerIndex && index != camIndex && index != syncRpmIndex)
            {
                return null;
            }

            // Both reads go through the pending value, so changing either pattern is judged
            // against the other's stored setting.
            var crankIsSr = IsOption(driverModel, triggerIndex, NissanSrOption, index, newValue);
            var camIsSr = IsOption(driverModel, camIndex, NissanSrOption, index, newValue);
            // If neither track uses NissanSrOption, no SR rule applies.
            if (!crankIsSr && !camIsSr)
            {
                return null;
            }

            // A zero sync RPM passes; any other value while the crank is SR is rejected outright,
            // ahead of the pairing warning.
            if (crankIsSr && syncRpmIndex >= 0 && ValueAt(driverModel, syncRpmIndex, index, newValue) != 0)
            {
                return Invalid(string.Format(CultureInfo.CurrentCulture, "{0} must be 0 while {1} is {2}. It gates the cam handler off until the ECU already has an RPM reading, and this pattern has no crank-only sync to produce one, so the engine would never sync.", CamSyncAfterRpm, TriggerPattern, NissanSrOption));
            }
            // A mismatch is only a warning so the two items can be changed one after the other.
            if (crankIsSr != camIsSr)
            {
                return Warning(string.Format(CultureInfo.CurrentCulture, "{0} and {1} have to be set to {2} together - the crank track alone carries no position information, so the ECU never reaches sync on any other combination.{3}{3}Set this one now and the other one next?", TriggerPattern, CamAPattern, NissanSrOption, Environment.NewLine));
            }

            // Only with both tracks on SR are the other drivers checked for a per-cylinder mode.
            if (crankIsSr)
            {
                // Returns a description of the first phased driver found, or null when none is
                // phased or no lookup was given.
                var phasedMode = PhasedOutputInUse(driverLookup);
                if (phasedMode != null)
                {
                    return Warning(SrPhasingMessage(phasedMode));
                }
            }
            return null;
        }

        /// <summary>
        /// Checks the per cylinder phasing against the trigger pattern - the other half of the pair lives on a
        /// different driver, so this is only reachable when that driver can be looked up.
        /// </summary>
        /// <param name="driverModel"></param>
        /// <param name="index"></param>
        /// <param name="newValue"></param>
        /// <param name="driverLookup"></param>
        /// <returns></returns>
        private static IValidationResult<float, DriverModelParam> ValidateCylinderPhasing(DriverModel driverModel, int index, float newValue, Func<ushort, DriverModel> driverLookup)
        {
            // Without a lookup the engine trigger cannot be read, so the rule is skipped.
            if (driverLookup == null)
            {
                return null;
            }
            // Decides both which mode item to read and which list of phased options to test.
            var ignition = driverModel.Id == IgnitionDriverId;
            var modeIndex = IndexOf(driverModel, ignition ? Mode : FuelingMode);
            // Only a change to the mode item itself is checked here.
            if (modeIndex < 0 || index != modeIndex)
            {
                return null;
            }
            // Null when the item has no options or the proposed value matches none, and then
            // nothing is checked.
            var optionName = SelectedOptionName(driverModel, modeIndex, index, newValue);
            if (optionName == null || !IsPhasedOption(ignition, optionName))
            {
                return null;
            }
            // The engine driver may be absent, giving -1 for the trigger index and skipping the
            // rule.
            var engine = driverLookup(EngineDriverId);
            var triggerIndex = engine == null ? -1 : IndexOf(engine, TriggerPattern);
            // Passing -1 as the changing index means the engine's stored trigger value is read,
            // since no item sits at -1.
            if (triggerIndex < 0 || !IsOption(engine, triggerIndex, NissanSrOption, -1, 0))
            {
                return null;
            }
            return Warning(SrPhasingMessage(string.Format(CultureInfo.CurrentCulture, "[{0}] is set to {1}", driverModel.Name, optionName)));
        }

        /// <summary>
        /// Which worker driver, if any, is currently running a per cylinder phasing.
        /// </summary>
        /// <param name="driverLookup"></param>
        /// <returns></returns>
        private static string PhasedOutputInUse(Func<ushort, DriverModel> driverLookup)
        {
            // Both drivers are read from their stored values only; nothing is pending on them
            // here.
            if (driverLookup == null)
            {
                return null;
            }
            // Ignition is tried first, so when both drivers are phased the message names the
            // ignition driver.
            foreach (var id in new[] { IgnitionDriverId, InjectionDriverId })
            {
                var driverModel = driverLookup(id);
                if (driverModel == null)
                {
                    continue;
                }
                // Injection uses FuelingMode, ignition uses Mode; a driver without the item is
                // skipped.
                var modeIndex = IndexOf(driverModel, id == InjectionDriverId ? FuelingMode : Mode);
                if (modeIndex < 0)
                {
                    continue;
                }
                var optionName = SelectedOptionName(driverModel, modeIndex, -1, 0);
                if (optionName != null && IsPhasedOption(id == IgnitionDriverId, optionName))
                {
                    return string.Format(CultureInfo.CurrentCulture, "[{0}] is set to {1}", driverModel.Name, optionName);
                }
            }
            return null;
        }

        /// <summary>
        /// Whether an option puts a firing angle on each cylinder rather than one firing per crank revolution.
        /// </summary>
        /// <param name="ignition"></param>
        /// <param name="optionName"></param>
        /// <returns></returns>
        private static bool IsPhasedOption(bool ignition, string optionName)
        {
            // Fueling has a single phased option, matched case-insensitively.
            if (!ignition)
            {
                return string.Equals(optionName, FullySequentialFuelingOption, StringComparison.InvariantCultureIgnoreCase);
            }
            // Ignition counts as phased when it is in any of the listed modes, again ignoring
            // case.
            foreach (var name in PhasedIgnitionOptions)
            {
                if (string.Equals(optionName, name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Explains what sr can and cannot give, so the acceptance of the warning is made knowingly.
        /// </summary>
        /// <param name="what"></param>
        /// <returns></returns>
        private static string SrPhasingMessage(string what)
        {
            // The {2} slots take Environment.NewLine, so each blank line separates paragraphs in
            // the dialog text.
            return string.Format(CultureInfo.CurrentCulture, "{0}, but the {1} pattern resolves engine position to 180 crank degrees only. The firmware syncs on the cam window pitch and does not measure their widths, so the ECU knows it is on a 180 degree boundary but not which one, and the phase is re-thrown on every sync acquisition.{2}{2}That is enough for distributor ignition and paired or batch injection. A mode that needs the 0 against 360 degree distinction will run a cycle out of phase about half the time it syncs.{2}{2}Set it anyway?", what, NissanSrOption, Environment.NewLine);
        }

        /// <summary>
        /// Compares the name of the selected option, not its numeric Id; a null name never matches.
        /// </summary>
        private static bool IsOption(DriverModel driverModel, int paramIndex, string optionName, int changingIndex, float newValue)
        {
            return string.Equals(SelectedOptionName(driverModel, paramIndex, changingIndex, newValue), optionName, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// The item may be null in the array, which is treated like an item without options.
        /// </summary>
        private static string SelectedOptionName(DriverModel driverModel, int paramIndex, int changingIndex, float newValue)
        {
            var param = driverModel.ConfigParams[paramIndex];
            if (param?.Options == null)
            {
                return null;
            }
            var value = ValueAt(driverModel, paramIndex, changingIndex, newValue);
            foreach (var option in param.Options)
            {
                // Option ids are matched with exact float equality against the stored or pending
                // value.
                if (option.Id == value)
                {
                    return option.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// The single place where the pending value replaces the stored one; every rule reads items
        /// through it.
        /// </summary>
        private static float ValueAt(DriverModel driverModel, int index, int changingIndex, float newValue)
        {
            return index == changingIndex ? newValue : driverModel.ConfigParams[index].Value;
        }

        /// <summary>
        /// Returns the first case-insensitive name match and skips null entries; -1 means not
        /// found.
        /// </summary>
        private static int IndexOf(DriverModel driverModel, string name)
        {
            for (var i = 0; i < driverModel.ConfigParams.Length; i++)
            {
                var param = driverModel.ConfigParams[i];
                if (param != null && string.Equals(param.Name, name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private static string Format(float value)
        {
            // Keeps at most two decimals and drops trailing zeros: 12.5 shows as "12.5" and 40 as
            // "40", using the current culture's separator.
            return value.ToString("0.##", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Invalid rejects the change.
        /// </summary>
        private static IValidationResult<float, DriverModelParam> Invalid(string message)
        {
            return new ValidationResult<float, DriverModelParam>(ValidationResultType.Invalid, message);
        }

        /// <summary>
        /// A Warning carries a message that ends by asking the user to confirm.
        /// </summary>
        private static IValidationResult<float, DriverModelParam> Warning(string message)
        {
            return new ValidationResult<float, DriverModelParam>(ValidationResultType.Warning, message);
        }
    }
}
