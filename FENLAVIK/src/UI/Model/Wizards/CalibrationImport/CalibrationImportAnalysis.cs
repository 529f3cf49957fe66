/*
 * Holds the outcome of comparing a loaded calibration against the device's current data: the
 * candidate list plus source and target version records, from which the counts and flags a review
 * screen shows are worked out on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Models;

namespace FENLAVIK.UI.Model.Wizards.CalibrationImport
{
    public class CalibrationImportAnalysis
    {
        public List<CalibrationImportCandidate> Candidates { get; private set; } = new List<CalibrationImportCandidate>();

        public DeviceDataInformationModel SourceVersion { get; set; }

        public DeviceDataInformationModel TargetVersion { get; set; }

        public bool HasDefMismatch
        {
            get
            {
                // A mismatch is reported when product, model or version differ, ignoring case. A
                // null record or field counts as empty, so "A1" against "a1" matches, and two
                // missing versions also match.
                return !Same(SourceVersion?.ProductName, TargetVersion?.ProductName)
                    || !Same(SourceVersion?.ModelName, TargetVersion?.ModelName)
                    || !Same(SourceVersion?.Version, TargetVersion?.Version);
            }
        }

        public int ImportableCount
        {
            get { return Candidates.Count(candidate => candidate.Importable); }
        }

        public int SelectedCount
        {
            // A candidate that is selected but not importable is left out of this count.
            get { return Candidates.Count(candidate => candidate.Selected && candidate.Importable); }
        }

        public int WarningCount
        {
            // A candidate that is both a warning and not importable is counted once, not twice.
            get { return Candidates.Count(candidate => candidate.Kind == CalibrationImportCandidateKind.Warning || !candidate.Importable); }
        }

        public bool HasAnythingToReview
        {
            // True when at least one candidate is changed or not importable.
            get { return Candidates.Any(candidate => candidate.IsChanged || !candidate.Importable); }
        }

        private static bool Same(string left, string right)
        {
            return string.Equals(left ?? string.Empty, right ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }
    }
}
