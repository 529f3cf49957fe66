/*
 * Compares the driver model given at construction with another model; only another DriverModel can
 * be compatible, and the data link and table overloads always report incompatible types. The
 * driver comparison runs a fixed sequence of checks: Id, config count, private size, each config
 * parameter, input count and links, output count and links, then the name. A structural mismatch
 * stops the sequence at the stage where it is found, while the name check only adds an
 * informational item.
 */
using System;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.Models.Data.Comparison
{
    public class DriverModelComparator : DataModelComparator<DriverModel>
    {
        protected DriverModel model;
        protected override DriverModel Model { get { return model; } }

        public DriverModelComparator(DriverModel driverModel)
        {
            // A null model is rejected so the Visit methods can read Model freely.
            model = driverModel ?? throw new ArgumentNullException("DriverModel is null.");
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
            report.AddComparisonReportItem("Incompatible types.", false);
            return report;
        }

        public override DataModelComparisonReport Visit(DriverModel driverModel)
        {
            var report = new DataModelComparisonReport(Model.Id, Model.Name);

            if (driverModel.Id != Model.Id)
            {
                report.AddComparisonReportItem("Incompatible types.", false);
                return report;
            }

            // The counts are compared before the per-index loops below, which index both models'
            // arrays up to this model's counts.
            if (Model.NumberOfConfigs != driverModel.NumberOfConfigs)
            {
                report.AddComparisonReportItem("Different number of config parameters.", false);
                return report;
            }

            if (Model.PrivSize != driverModel.PrivSize)
            {
                report.AddComparisonReportItem("Different private data size.", false);
                return report;
            }
            //Check config parameters
            for (var i = 0; i < Model.NumberOfConfigs; i++)
            {
                // Every parameter is checked instead of stopping at the first, so the report lists
                // all mismatching pairs before the return after the loop.
                if (!Model.ConfigParams[i].IsCompatibleWith(driverModel.ConfigParams[i]))
                {
                    report.AddComparisonReportItem("Param " + Model.ConfigParams[i].Name + " is different than " + driverModel.ConfigParams[i].Name, false);
                }
            }
            // Any parameter mismatch above has set Compatible to false, which ends the comparison
            // here.
            if (!report.Compatible) return report;

            if (Model.NumberOfInputs != driverModel.NumberOfInputs)
            {
                report.AddComparisonReportItem("Different number of inputs.", false);
                return report;
            }
            //Check input links
            if (!Model.EditableInputs)
            {
                // Input links are compared position by position only when this model's inputs are
                // not editable; the other model's EditableInputs flag is not consulted.
                for (var i = 0; i < Model.NumberOfInputs; i++)
                {
                    if (Model.InputLinkIds[i] != driverModel.InputLinkIds[i])
                        report.AddComparisonReportItem(string.Format("Different input link at {0} - [{1} - {2}]", i, Model.InputLinkIds[i], driverModel.InputLinkIds[i]), false);
                }
                if (!report.Compatible) return report;
            }

            if (Model.NumberOfOutputs != driverModel.NumberOfOutputs)
            {
                report.AddComparisonReportItem("Different number of outputs.", false);
                return report;
            }

            // Same rule as for inputs: fixed outputs must have identical link ids at every
            // position, and all differing positions are reported before returning.
            if (!Model.EditableOutputs)
            {
                for (var i = 0; i < Model.NumberOfOutputs; i++)
                {
                    if (Model.OutputLinkIds[i] != driverModel.OutputLinkIds[i])
                        report.AddComparisonReportItem(string.Format("Different output link at {0} - [{1} - {2}]", i, Model.OutputLinkIds[i], driverModel.OutputLinkIds[i]), false);
                }
                if (!report.Compatible) return report;
            }

            // Reached only when every structural check passed; a name difference, ignoring case
            // and surrounding whitespace, keeps the report compatible.
            if (!Model.Name.ToLower().Trim().Equals(driverModel.Name.ToLower().Trim()))
            {
                report.AddComparisonReportItem("Different names.");
            }

            return report;
        }
    }
}
