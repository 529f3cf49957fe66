/*
 * Compares the data link model given at construction with another model, reached through the
 * visitor dispatch of the base comparator. Only another DataLinkModel can be compatible; the table
 * and driver overloads always return an incompatible report. Every report is keyed by the held
 * model's Id and Name.
 */
using System;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.Models.Data.Comparison
{
    public class DataLinkModelComparator : DataModelComparator<DataLinkModel>
    {
        protected DataLinkModel model;
        protected override DataLinkModel Model { get { return model; } }

        public DataLinkModelComparator(DataLinkModel dataLinkModel)
        {
            // A null model is rejected here, so every Visit can read Model without checks.
            model = dataLinkModel ?? throw new ArgumentNullException("DataLinkModel is null.");
        }

        public override DataModelComparisonReport Visit(DataLinkModel dataLinkModel)
        {
            var report = new DataModelComparisonReport(Model.Id, Model.Name);

            // An Id mismatch is reported as a type incompatibility and ends the comparison before
            // names are looked at.
            if (dataLinkModel.Id != Model.Id)
            {
                report.AddComparisonReportItem("Incompatible types.", false);
                return report;
            }

            // Names are compared ignoring case and surrounding whitespace, so " Fuel " and "fuel"
            // match; a difference is informational and leaves the report compatible.
            if (!Model.Name.ToLower().Trim().Equals(dataLinkModel.Name.ToLower().Trim()))
            {
                report.AddComparisonReportItem("Different names.");
            }

            return report;
        }

        public override DataModelComparisonReport Visit(TableModel tableModel)
        {
            var report = new DataModelComparisonReport(Model.Id, Model.Name);
            report.AddComparisonReportItem("Incompatible types.", false);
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
