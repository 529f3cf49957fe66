/*
 * Carries a compatibility flag and the text lines that ToString prints.
 * AssessAndAdaptCalibrationFile also uses DriverErrors and TableErrors to record whether each
 * heading has already been added.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FENLAVIK.Models.Reports
{
    public class DeviceDataModelComparisonReport
    {
        #region Public Properties

        public Boolean Compatible { get; set; }

        public Boolean DriverErrors = false;

        public Boolean TableErrors = false;

        public List<String> ComparisonResults { get; set; }

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Compatible stays false until it is set.
        /// </summary>
        public DeviceDataModelComparisonReport()
        {
            ComparisonResults = new List<String>();
        }

        public DeviceDataModelComparisonReport(Boolean comparisonResult)
        {
            ComparisonResults = new List<String>();
            this.Compatible = comparisonResult;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A null list leaves the existing ComparisonResults in place; a non-null list replaces it
        /// by reference, so later changes by the caller show up here.
        /// </summary>
        public void SetCompatibility(Boolean Compatible, List<String> ComparisonResults)
        {
            this.Compatible = Compatible;
            if (ComparisonResults != null)
            {
                this.ComparisonResults = ComparisonResults;
            }
        }

        #endregion

        #region Override(s)

        /// <summary>
        /// Prints Result: True or Result: False on the first line, then the lines joined by
        /// newlines. With no lines, the second AppendLine adds an empty line.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("Result: " + this.Compatible.ToString());
            stringBuilder.AppendLine(String.Join(Environment.NewLine, this.ComparisonResults.ToArray()));
            return stringBuilder.ToString();
        }

        #endregion
    }
}
