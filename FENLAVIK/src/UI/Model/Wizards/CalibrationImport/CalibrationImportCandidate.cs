/*
 * Describes one item proposed for import. It pairs a target entry with a source entry by model id,
 * index and name, and records the proposed action and selection state. It also stores the measured
 * difference between the two values: a single value delta, counts of changed cells and axes, and
 * the smallest and largest cell deltas. DisplayName chooses the label shown for the item.
 */
using System;
using FENLAVIK.Models.Data;

namespace FENLAVIK.UI.Model.Wizards.CalibrationImport
{
    public class CalibrationImportCandidate
    {
        public CalibrationImportCandidateKind Kind { get; set; }

        public CalibrationImportMatchType MatchType { get; set; }

        public CalibrationImportAction Action { get; set; }

        public bool Importable { get; set; }

        public bool Selected { get; set; }

        public bool SafeDefault { get; set; }

        public ushort TargetModelId { get; set; }

        public ushort SourceModelId { get; set; }

        /// <summary>
        /// -1 means no target index has been set. SourceIndex follows the same rule.
        /// </summary>
        public int TargetIndex { get; set; } = -1;

        public int SourceIndex { get; set; } = -1;

        public string TargetModelName { get; set; }

        public string SourceModelName { get; set; }

        public string ItemName { get; set; }

        public string TargetValue { get; set; }

        public string SourceValue { get; set; }

        public string Reason { get; set; }

        public string Details { get; set; }

        public string GroupName { get; set; }

        public bool IsChanged { get; set; }

        public float? ValueDelta { get; set; }

        public int ChangedCellCount { get; set; }

        public int ChangedAxisCount { get; set; }

        public float MinCellDelta { get; set; }

        public float MaxCellDelta { get; set; }

        public bool EnabledChanged { get; set; }

        public string DisplayName
        {
            get
            {
                // ItemName is used unless it is null or whitespace. Otherwise the target name is
                // used, then the source name, then empty. For example, ItemName "  " with
                // TargetModelName null and SourceModelName "X" yields "X".
                if (!String.IsNullOrWhiteSpace(ItemName))
                {
                    return ItemName;
                }
                return TargetModelName ?? SourceModelName ?? String.Empty;
            }
        }
    }
}
