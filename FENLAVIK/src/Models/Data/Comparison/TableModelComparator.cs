/*
 * Compares the table model given at construction with another model; only another TableModel whose
 * Type matches can be compatible. After the type check, names and the contents of both axes and
 * the output grid are compared, and each such difference is informational, so the report stays
 * compatible. Element counts come from this model's Rows and Cols, so the other table's arrays
 * must be at least that long.
 */
using System;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.Models.Data.Comparison
{
    public class TableModelComparator : DataModelComparator<TableModel>
    {
        protected TableModel model;
        protected override TableModel Model { get { return model; } }

        public TableModelComparator(TableModel tableModel)
        {
            model = tableModel ?? throw new ArgumentNullException("TableModel is null.");
        }

        /// <summary>
        /// Counts the positions in 0..len-1 where the two arrays hold unequal values, using exact
        /// float comparison; len 0 gives 0.
        /// </summary>
        private int GetNumberOfDifferentElements(ObservableArray<float> arr1, ObservableArray<float> arr2, int len)
        {
            int count = 0;
            for(int i = 0; i < len; i++)
            {
                if (arr1[i] != arr2[i]) count++;
            }
            return count;
        }

        public override DataModelComparisonReport Visit(DataLinkModel dataLinkModel)
        {
            var report = new DataModelComparisonReport(Model.Id, Model.Name);
            report.AddComparisonReportItem("Incompatible types.", false);
            return report;
        }

        public override DataModelComparisonReport Visit(TableModel tableModel)
        {
            var report = new DataModelComparisonReport(Model.Id, Model.Name);

            if (tableModel.Type != Model.Type)
            {
                report.AddComparisonReportItem("Incompatible types.", false);
                return report;
            }

            if (!Model.Name.ToLower().Trim().Equals(tableModel.Name.ToLower().Trim()))
            {
                report.AddComparisonReportItem("Different names.");
            }

            var count = 0;//Number of different elements
            // The Y axis is compared only for tables with more than one row; a one-row table is
            // treated as having just an X axis.
            if (Model.Rows > 1)
            {
                count = GetNumberOfDifferentElements(Model.Input1, tableModel.Input1, Model.Rows);
                if (count > 0)
                    report.AddComparisonReportItem("Input axis Y has " + count.ToString() + " different elements");
            }

            count = GetNumberOfDifferentElements(Model.Input0, tableModel.Input0, Model.Cols);
            if (count > 0)
                report.AddComparisonReportItem("Input axis X has " + count.ToString() + " different elements");

            // The output grid holds Rows * Cols cells; for 3 rows and 4 columns, 12 cells are
            // compared.
            count = GetNumberOfDifferentElements(Model.Output, tableModel.Output, Model.Rows * Model.Cols);
            if (count > 0)
                report.AddComparisonReportItem("Output has " + count.ToString() + " different elements");

            return report;
        }

        public override DataModelComparisonReport Visit(DriverModel driverModel)
        {
            var report = new DataModelComparisonReport(Model.Id, Model.Name);
            report.AddComparisonReportItem("Incompatible types.", false);
            return report;
        }
    }
}
