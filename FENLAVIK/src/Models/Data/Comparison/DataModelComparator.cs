/*
 * Base for the comparators: holds the model under comparison and turns a comparison request into a
 * visit. CompareToDataModel asks the other model to Accept this comparator, which calls back the
 * Visit overload matching that model's runtime type, so each subclass writes one Visit per model
 * type.
 */
using System;
using System.Xml.Serialization;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.Models.Data.Comparison
{
    public abstract class DataModelComparator<M> : IDataModelComparator, IDataModelVisitor<DataModelComparisonReport> where M : DataModel
    {
        protected abstract M Model { get; }

        public abstract DataModelComparisonReport Visit(DataLinkModel dataLinkModel);
        public abstract DataModelComparisonReport Visit(TableModel tableModel);
        public abstract DataModelComparisonReport Visit(DriverModel driverModel);

        /// <summary>
        /// A null model yields an incompatible report instead of an exception; any other model
        /// picks the Visit overload through its own Accept.
        /// </summary>
        public virtual DataModelComparisonReport CompareToDataModel(DataModel otherModel)
        {
            DataModelComparisonReport report = null;
            if (otherModel == null)
            {
                report = new DataModelComparisonReport(Model.Id, Model.Name);
                report.AddComparisonReportItem("Null DataModel.", false);
            }
            else
            {
                report = otherModel.Accept(this);
            }
            return report;
        }
    }
}
