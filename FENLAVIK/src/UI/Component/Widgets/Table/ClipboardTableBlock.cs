/*
 * Turns clipboard or pasted text into a jagged array of rows and cells, and returns null when
 * there is no usable text. TryReadFromClipboard feeds the clipboard text to Parse. IsSingleValue
 * lets a caller tell a lone value apart from a block.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    internal static class ClipboardTableBlock
    {
        public static string[][] TryReadFromClipboard()
        {
            // Any exception raised by the clipboard calls is caught and reported as null, the same
            // result as having no text.
            try
            {
                if (!Clipboard.ContainsText())
                {
                    return null;
                }

                return Parse(Clipboard.GetText());
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string[][] Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            // "\r\n" is listed first, so a Windows line break yields one row rather than an extra
            // empty row.
            string[] allLines = text.Split(RowSeparators, StringSplitOptions.None);
            // Trailing blank lines, such as a final newline, are dropped, but blank lines in the
            // middle stay as empty rows; e.g. "1\t2\n\n3\n" splits into four lines, lastNonEmpty
            // is 2, and the result is three rows with the middle one empty.
            int lastNonEmpty = -1;
            for (int i = 0; i < allLines.Length; i++)
            {
                if (!string.IsNullOrWhiteSpace(allLines[i]))
                {
                    lastNonEmpty = i;
                }
            }

            if (lastNonEmpty < 0)
            {
                return null;
            }

            var rows = new List<string[]>(lastNonEmpty + 1);
            for (int i = 0; i <= lastNonEmpty; i++)
            {
                rows.Add(SplitLine(allLines[i]));
            }
            return rows.ToArray();
        }

        public static bool IsSingleValue(string[][] block)
        {
            return block != null && block.Length == 1 && block[0].Length == 1;
        }

        private static string[] SplitLine(string line)
        {
            if (string.IsNullOrWhiteSpace(line))
            {
                return new string[0];
            }

            // Without a tab, the line is split on whitespace with empty entries removed, so "1  2
            // 3" gives three cells; with a tab, every tab is a boundary and empty cells are kept,
            // so "a\t\tb" gives three cells with the middle one empty.
            if (line.IndexOf('\t') < 0)
            {
                return line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            }

            return line.Split(new[] { '\t' });
        }

        private static readonly string[] RowSeparators = new[] { "\r\n", "\n", "\r" };
    }
}
