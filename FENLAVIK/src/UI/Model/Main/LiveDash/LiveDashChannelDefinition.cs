/*
 * Describes one channel a live dashboard can show: its title, display precision, whether it is
 * required or prominent, and several sets of lookup data (data-link keys, exact names, name hints,
 * categories and numeric id hints). Instances come only from three factory methods, which fix the
 * Required and Prominent flags and leave the unused lookup sets empty. DefaultChannels is the
 * built-in list: eleven required channels followed by four optional ones.
 */
using FENLAVIK.Models.Data.DataLink;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Main.LiveDash
{
    public class LiveDashChannelDefinition
    {
        public string Title { get; private set; }

        public bool Required { get; private set; }

        public bool Prominent { get; private set; }

        public int DecimalPlaces { get; private set; }

        public DataLinkKey[] Keys { get; private set; }

        public string[] ExactNames { get; private set; }

        public string[] NameHints { get; private set; }

        public string[] Categories { get; private set; }

        public ushort[] IdHints { get; private set; }

        /// <summary>
        /// Private, so every instance goes through a factory. Each null array becomes an empty one,
        /// so Keys, ExactNames, NameHints, Categories and IdHints are never null and can be looped
        /// over without checks.
        /// </summary>
        private LiveDashChannelDefinition(string title, bool required, bool prominent, int decimalPlaces,
            DataLinkKey[] keys, string[] exactNames, string[] nameHints, string[] categories, ushort[] idHints)
        {
            Title = title;
            Required = required;
            Prominent = prominent;
            DecimalPlaces = decimalPlaces;
            Keys = keys ?? new DataLinkKey[0];
            ExactNames = exactNames ?? new string[0];
            NameHints = nameHints ?? new string[0];
            Categories = categories ?? new string[0];
            IdHints = idHints ?? new ushort[0];
        }

        /// <summary>
        /// Required channels get no name hints, and prominent defaults to false. Keys may be passed
        /// as null, as for Load or Coolant, which leaves Keys empty.
        /// </summary>
        public static LiveDashChannelDefinition RequiredChannel(string title, int decimalPlaces, DataLinkKey[] keys, string[] exactNames,
            string[] categories, ushort[] idHints, bool prominent = false)
        {
            return new LiveDashChannelDefinition(title, true, prominent, decimalPlaces, keys, exactNames, null, categories, idHints);
        }

        /// <summary>
        /// Optional channels are never required or prominent and have no keys or id hints. Example:
        /// Oil P ends with Required false, empty Keys and IdHints, two exact names, two lowercase
        /// hints and two categories.
        /// </summary>
        public static LiveDashChannelDefinition OptionalChannel(string title, int decimalPlaces, string[] exactNames, string[] nameHints, string[] categories)
        {
            return new LiveDashChannelDefinition(title, false, false, decimalPlaces, null, exactNames, nameHints, categories, null);
        }

        /// <summary>
        /// Reuses the title as the only exact name and wraps the single id as IdHints, with
        /// Required true. Example: StoredChannel("X", 1, 42, false) gives ExactNames ["X"], IdHints
        /// [42], and empty Keys, NameHints and Categories.
        /// </summary>
        public static LiveDashChannelDefinition StoredChannel(string title, int decimalPlaces, ushort dataLinkId, bool prominent)
        {
            return new LiveDashChannelDefinition(title, true, prominent, decimalPlaces, null, new[] { title }, null, null, new[] { dataLinkId });
        }

        /// <summary>
        /// Built once when the type is first used and shared by all callers, in array order. Only
        /// RPM is marked prominent. Decimal places range from 0 for RPM to 2 for Battery, Target
        /// AFR, Base PW, AFR and Lambda.
        /// </summary>
        public static IReadOnlyList<LiveDashChannelDefinition> DefaultChannels { get; } = new[]
        {
            RequiredChannel("RPM", 0, new[] { DataLinkKey.RPM }, new[] { "RPM" }, new[] { "Inputs" }, new ushort[] { 1 }, true),
            RequiredChannel("Load", 1, null, new[] { "Primary Load" }, new[] { "Inputs" }, new ushort[] { 9 }),
            RequiredChannel("MAP", 1, new[] { DataLinkKey.MAP }, new[] { "MAP" }, new[] { "Inputs" }, new ushort[] { 6 }),
            RequiredChannel("TPS", 1, new[] { DataLinkKey.TPS }, new[] { "TPS" }, new[] { "Inputs" }, new ushort[] { 8 }),
            RequiredChannel("Coolant", 1, null, new[] { "Coolant temperature", "Coolant Temp.", "Coolant Temp" }, new[] { "Inputs" }, new ushort[] { 14 }),
            RequiredChannel("IAT", 1, null, new[] { "Intake Air Temp.", "Intake Air Temp", "Intake Air Temperature" }, new[] { "Inputs" }, new ushort[] { 16 }),
            RequiredChannel("Battery", 2, null, new[] { "Battery Voltage", "Battery Volts" }, new[] { "Inputs" }, new ushort[] { 18 }),
            RequiredChannel("Inj Duty", 1, null, new[] { "Injector duty", "Injector Duty" }, new[] { "Injection" }, new ushort[] { 4 }),
            RequiredChannel("Ign Adv", 1, null, new[] { "Ignition Advance", "Ign. Adv. Final", "Ign. Adv. Final (°)" }, new[] { "Ignition" }, new ushort[] { 530 }),
            RequiredChannel("Target AFR", 2, null, new[] { "Current Target AFR", "Target AFR" }, new[] { "Lambda Control" }, new ushort[] { 581 }),
            RequiredChannel("Base PW", 2, null, new[] { "Base PW", "Inj. Pri. PW Final", "Injector Pulse Width" }, new[] { "Injection" }, new ushort[] { 586 }),
            OptionalChannel("AFR", 2, new[] { "AFR", "Actual AFR", "Wideband AFR" }, new[] { "actual afr", "wideband afr" }, new[] { "Lambda Control", "Wideband" }),
            OptionalChannel("Lambda", 2, new[] { "Lambda", "Lambda 1", "Wideband Lambda" }, new[] { "wideband lambda" }, new[] { "Lambda Control", "Wideband" }),
            OptionalChannel("Oil P", 1, new[] { "Oil Pressure", "Oil Press." }, new[] { "oil pressure", "oil press" }, new[] { "Inputs", "Environmental" }),
            OptionalChannel("Fuel P", 1, new[] { "Fuel Pressure", "Fuel Press." }, new[] { "fuel pressure", "fuel press" }, new[] { "Inputs", "Injection" })
        };
    }
}
