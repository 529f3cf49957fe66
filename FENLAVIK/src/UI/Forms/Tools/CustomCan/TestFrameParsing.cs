/*
 * Turns the hex text typed for a test frame into an eight-byte array, and turns a byte array back
 * into spaced hex. Prefixes and commas or dashes are dealt with first; the text is then read
 * either as separate byte fields or as one unbroken run of hex pairs. Fields are written from byte
 * 0 on, and bytes with no field stay zero.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FENLAVIK.UI.Forms.Tools.CustomCan
{
    /// <summary>Test Transmit frame text parsing ("11 22 ..." or "1122..."), eight byte fields max.</summary>
    internal static class TestFrameParsing
    {
        public static bool TryParseFrame(string text, out byte[] frame)
        {
            // The out array is made before any check, so callers always get eight bytes, with
            // zeros where nothing was parsed.
            frame = new byte[8];
            if (text == null) return false;
            // "0x11,0x22-33" becomes "11 22 33".
            string cleaned = text.Replace("0x", "").Replace("0X", "").Replace(",", " ").Replace("-", " ").Trim();
            var parts = cleaned.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // One token longer than two characters is split into pairs, so "112233" gives "11",
            // "22", "33"; an odd length such as "112" fails.
            if (parts.Length == 1 && parts[0].Length > 2)
            {
                if (parts[0].Length % 2 != 0) return false;
                parts = Enumerable.Range(0, parts[0].Length / 2).Select(i => parts[0].Substring(i * 2, 2)).ToArray();
            }
            // More than eight fields fails; blank text gives no fields and returns true with an
            // all-zero frame.
            if (parts.Length > 8) return false;
            for (int i = 0; i < parts.Length; i++)
            {
                // Each field is one or two hex digits in the byte range: "A" gives 0x0A, while
                // "1FF" fails.
                if (!byte.TryParse(parts[i], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out frame[i])) return false;
            }
            return true;
        }

        public static string FormatFrame(byte[] frame)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < frame.Length; i++)
            {
                if (i > 0) sb.Append(' ');
                // {0x0A, 0xFF} formats as "0A FF".
                sb.Append(frame[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
