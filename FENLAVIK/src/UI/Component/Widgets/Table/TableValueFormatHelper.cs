/*
 * Chooses a composite format string for showing a table's cell values. OutputFormat tries, in
 * order, a user-chosen decimal count, lambda-related tables, tables named as VE, and finally the
 * table's increment, and the first match decides. Fixed formats always print a set number of zero
 * digits. Increment-based formats add optional '#' digits so trailing zeros are dropped.
 * GetDecimalPlaces counts the digits after the point in the increment's invariant text, capped at
 * MaxDecimals.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    internal static class TableValueFormatHelper
    {
        private const int MaxDecimals = 4;
        private const int LambdaMinDecimals = 2;
        private const int VeMinDecimals = 1;

        public static string OutputFormat(TableModel table)
        {
            if (table == null)
                return "{0:0.###}";

            var userDecimals = TableDisplayDecimalsPreference.Get(table.Id);
            if (userDecimals.HasValue)
                return FixedDecimalsFormat(userDecimals.Value);

            if (FENLAVIK.UI.Providers.FuelRatioDisplayService.IsLambdaRelated(table))
                return FixedDecimalsFormat(LambdaMinDecimals, table.IncrementValue);

            if (IsVeTable(table))
                return FixedDecimalsFormat(VeMinDecimals, table.IncrementValue);

            return FormatForIncrement(table.IncrementValue);
        }

        public static string FixedDecimalsFormat(int decimals)
        {
            decimals = Math.Max(0, Math.Min(MaxDecimals, decimals));
            // Example: 2 gives "{0:0.00}"; inputs outside 0..4 are clamped first.
            return decimals == 0 ? "{0:0}" : "{0:0." + new string('0', decimals) + "}";
        }

        private static string FixedDecimalsFormat(int minDecimals, float increment)
        {
            var decimals = Math.Max(minDecimals, GetDecimalPlaces(increment));
            // When the increment has no more places than minDecimals, no '#' is added; a VE table
            // with increment 0.5 gives "{0:0.0}".
            return "{0:0." + new string('0', minDecimals) + new string('#', decimals - minDecimals) + "}";
        }

        private static bool IsVeTable(TableModel table)
        {
            return ContainsVeToken(table.Name) ||
                   ContainsVeToken(table.OutputName) ||
                   ContainsVeToken(table.OutputDataLink?.Name);
        }

        private static bool ContainsVeToken(string name)
        {
            // Word boundaries make "Base VE" match but not "CURVE", and the match is
            // case-sensitive.
            return name != null && Regex.IsMatch(name, @"\bVE\b");
        }

        public static string FormatForIncrement(float increment)
        {
            var decimals = GetDecimalPlaces(increment);
            // Example: increment 0.125 gives "{0:0.###}", and increment 2 gives "{0:0}".
            return decimals > 0 ? "{0:0." + new string('#', decimals) + "}" : "{0:0}";
        }

        private static int GetDecimalPlaces(float increment)
        {
            double absoluteIncrement = Math.Abs(increment);
            // Zero, NaN and infinite increments fall back to three places; negative increments are
            // measured by their absolute value.
            if (double.IsNaN(absoluteIncrement) || double.IsInfinity(absoluteIncrement) || absoluteIncrement <= 0)
                return 3;

            // The '#' digits drop trailing zeros, so 0.5 becomes "0.5" (one place) and 2 becomes
            // "2" (no point, zero places).
            var text = increment.ToString("0.########", CultureInfo.InvariantCulture);
            var decimalIndex = text.IndexOf('.');
            if (decimalIndex < 0)
                return 0;

            return Math.Min(MaxDecimals, text.Length - decimalIndex - 1);
        }
    }
}
