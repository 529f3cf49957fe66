using System;
using System.Globalization;

namespace FENLAVIK.Models.Data.CustomCan
{
    /// <summary>
    /// CAN ids as the editors show and accept them: hex, without the 0x prefix.
    /// </summary>
    public static class CanIdParser
    {
        /// <summary>
        /// At least three hex digits, e.g. 0x7E8 gives "7E8" and 0x1A gives "01A".
        /// </summary>
        public static string Format(uint canId)
        {
            return canId.ToString("X3", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Ids above the 11-bit standard range need an extended frame.
        /// </summary>
        public static bool IsExtended(uint canId)
        {
            return canId > CustomCanValidator.MaxStandardId;
        }

        /// <summary>
        /// Hex with an optional 0x prefix, 0 to 1FFFFFFF.
        /// </summary>
        public static bool TryParse(string text, out uint canId)
        {
            canId = 0;
            if (text == null)
                return false;

            string hex = text.Trim();
            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                hex = hex.Substring(2);

            uint id;
            if (!uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out id)
                || id > CustomCanValidator.MaxExtendedId)
                return false;

            canId = id;
            return true;
        }
    }
}
