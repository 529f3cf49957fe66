using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace FENLAVIK.UI.Model.TuningAssistant
{
    /// <summary>
    /// A CSV log read whole: the first line holds the column names, every further non-empty line
    /// is a row. The delimiter is the one of ',', ';' and tab that the header line uses most.
    /// </summary>
    public class TuningAssistantCsvLog
    {
        private static readonly char[] Delimiters = { ',', ';', '\t' };

        private readonly List<string[]> rows;

        public string FilePath { get; }

        public IReadOnlyList<string> Headers { get; }

        public int RowCount => rows.Count;

        public char Delimiter { get; }

        private TuningAssistantCsvLog(string filePath, char delimiter, string[] headers, List<string[]> rows)
        {
            FilePath = filePath;
            Delimiter = delimiter;
            Headers = headers;
            this.rows = rows;
        }

        /// <summary>
        /// Throws when the file cannot be read or has no header line.
        /// </summary>
        public static TuningAssistantCsvLog Load(string filePath)
        {
            string[] lines = File.ReadAllLines(filePath);
            int headerIndex = Array.FindIndex(lines, line => line.Trim().Length > 0);
            if (headerIndex < 0)
            {
                throw new InvalidDataException("The file has no header line.");
            }

            string headerLine = lines[headerIndex];
            char delimiter = Delimiters.OrderByDescending(d => headerLine.Count(c => c == d)).First();
            string[] headers = Split(headerLine, delimiter);

            var rows = new List<string[]>();
            for (int i = headerIndex + 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length > 0)
                {
                    rows.Add(Split(lines[i], delimiter));
                }
            }

            return new TuningAssistantCsvLog(filePath, delimiter, headers, rows);
        }

        public bool IsValidColumn(int index)
        {
            return index >= 0 && index < Headers.Count;
        }

        /// <summary>
        /// False for a missing cell or text that is not a finite number. Numbers are read with a
        /// decimal point; with a ';' or tab delimiter a decimal comma is accepted too.
        /// </summary>
        public bool TryGetValue(int row, int column, out double value)
        {
            value = 0;
            string[] cells = rows[row];
            if (column < 0 || column >= cells.Length)
            {
                return false;
            }

            string text = cells[column];
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                if (Delimiter == ',' || !double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    return false;
                }
            }
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        private static string[] Split(string line, char delimiter)
        {
            return line.Split(delimiter).Select(cell => cell.Trim().Trim('"').Trim()).ToArray();
        }
    }
}
