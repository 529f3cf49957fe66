/*
 * Collects the messages of one model comparison with an overall compatibility flag and renders
 * them as text. Compatible starts from the constructor argument and can only be lowered by the
 * two-argument AddComparisonReportItem.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.Models.Data.Comparison
{
    public class DataModelComparisonReport
    {
        public ushort Id { get; private set; }
        public string Name { get; private set; }
        public bool Compatible { get; private set; }

        private List<string> Items { get; set; }

        public DataModelComparisonReport(ushort id, string name, bool compatible = true)
        {
            Id = id;
            Name = name;
            Compatible = compatible;
            Items = new List<string>();
        }

        /// <summary>
        /// Adds a message without touching Compatible, for differences that are informational.
        /// </summary>
        public void AddComparisonReportItem(string text)
        {
            Items.Add(text);
        }

        public void AddComparisonReportItem(string text, bool compatible)
        {
            Items.Add(text);
            // Once false, Compatible stays false: a later item passing true cannot restore it.
            if(Compatible) Compatible = compatible;
        }

        public string GetComparisonReport()
        {
            // For Name "Fuel", Id 5 and one item "Different names." the result is "Fuel[5]:", a
            // newline, "Different names." and a final newline.
            string report = Name + "[" + Id.ToString() + "]:" + Environment.NewLine;
            foreach(var item in Items)
                report += item + Environment.NewLine;
            return report;
        }
    }
}
