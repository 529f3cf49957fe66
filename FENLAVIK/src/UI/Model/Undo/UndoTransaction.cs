using System;
using System.Collections.Generic;
using FENLAVIK.Models.Data;
using FENLAVIK.UI.Actions;

namespace FENLAVIK.UI.Model.Undo
{
    /// <summary>
    /// An individual chunk of an undo or redo stack, providing undo
    /// and redo of a set of changes to values.
    /// It implements IUndoableAction to be compatible with the 
    /// IUndoService.
    /// </summary>
    public class UndoTransaction : IUndoableAction
    {
        public DataModel Model { get; private set; }
        public bool CommittedByStore { get; private set; }
        public List<FloatArrayChange> FloatChanges { get; private set; }
        public List<UShortArrayChange> UShortChanges { get; private set; }
        public List<ParamChange> ParamChanges { get; private set; }

        public UndoTransaction(DataModel model, bool committedByStore,
            List<FloatArrayChange> floatChanges, List<UShortArrayChange> ushortChanges,
            List<ParamChange> paramChanges)
        {
            Model = model;
            CommittedByStore = committedByStore;
            // Null lists become empty ones so counts, matching and replay never need null checks.
            FloatChanges = floatChanges ?? new List<FloatArrayChange>();
            UShortChanges = ushortChanges ?? new List<UShortArrayChange>();
            ParamChanges = paramChanges ?? new List<ParamChange>();
        }

        public int ChangeCount => FloatChanges.Count + UShortChanges.Count + ParamChanges.Count;

        /// <summary>
        /// True if restoring this transaction wrote a flash parameter that
        /// requires a power cycle to take effect.
        /// </summary>
        public bool RequiresReset
        {
            get
            {
                // One reset-requiring param is enough to flag the whole transaction.
                foreach (var change in ParamChanges)
                {
                    if (change.RequiresReset)
                        return true;
                }
                return false;
            }
        }

        public string Description
        {
            get
            {
                // A null or empty model name falls back to "value", e.g. "value edit (1 value)";
                // otherwise "'Name' edit (3 values)".
                string name = string.IsNullOrEmpty(Model.Name) ? "value" : "'" + Model.Name + "'";
                int count = ChangeCount;
                return name + " edit (" + count + (count == 1 ? " value)" : " values)");
            }
        }

        /// <summary>
        /// True if both transactions changed exactly the same values,
        /// used when merging rapid sequential edits.
        /// </summary>
        public bool HasSameTargets(UndoTransaction other)
        {
            // Equal counts plus every target of other found here means both sets are the same,
            // assuming neither list holds a target twice.
            if (Model != other.Model
                || FloatChanges.Count != other.FloatChanges.Count
                || UShortChanges.Count != other.UShortChanges.Count
                || ParamChanges.Count != other.ParamChanges.Count)
                return false;

            foreach (var change in other.FloatChanges)
            {
                if (FloatChanges.Find(c => c.Array == change.Array && c.Index == change.Index) == null)
                    return false;
            }
            foreach (var change in other.UShortChanges)
            {
                if (UShortChanges.Find(c => c.Array == change.Array && c.Index == change.Index) == null)
                    return false;
            }
            foreach (var change in other.ParamChanges)
            {
                if (ParamChanges.Find(c => c.Param == change.Param) == null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Update this (older) transaction with the new values of a subsequent
        /// transaction on the same targets, keeping the original old values
        /// so that a single undo restores the state before the first edit.
        /// </summary>
        public void MergeNewValuesFrom(UndoTransaction other)
        {
            foreach (var change in other.FloatChanges)
            {
                // Only NewValue is taken; OldValue stays from the first edit so one undo goes back
                // to before it.
                var match = FloatChanges.Find(c => c.Array == change.Array && c.Index == change.Index);
                if (match != null)
                    match.NewValue = change.NewValue;
            }
            foreach (var change in other.UShortChanges)
            {
                var match = UShortChanges.Find(c => c.Array == change.Array && c.Index == change.Index);
                if (match != null)
                    match.NewValue = change.NewValue;
            }
            foreach (var change in other.ParamChanges)
            {
                var match = ParamChanges.Find(c => c.Param == change.Param);
                if (match != null)
                    match.NewValue = change.NewValue;
            }
        }

        /// <summary>
        /// True if the transaction does not actually change any value,
        /// used to discard merged edits that end up back at their original values.
        /// </summary>
        public bool IsNoOp
        {
            get
            {
                foreach (var change in FloatChanges)
                {
                    // Equals is used so that two NaN values count as unchanged, which == would not
                    // do.
                    if (!change.OldValue.Equals(change.NewValue))
                        return false;
                }
                foreach (var change in UShortChanges)
                {
                    if (change.OldValue != change.NewValue)
                        return false;
                }
                foreach (var change in ParamChanges)
                {
                    if (!change.OldValue.Equals(change.NewValue))
                        return false;
                }
                return true;
            }
        }

        public void Undo() => Apply(true);

        public void Do() => Apply(false);

        /// <summary>
        /// All values are written before the single commit, so the device sees the whole set at
        /// once; Store or Save repeats how the edit was originally committed.
        /// </summary>
        private void Apply(bool useOldValues)
        {
            foreach (var change in FloatChanges)
            {
                change.Array[change.Index] = useOldValues ? change.OldValue : change.NewValue;
            }
            foreach (var change in UShortChanges)
            {
                change.Array[change.Index] = useOldValues ? change.OldValue : change.NewValue;
            }
            foreach (var change in ParamChanges)
            {
                change.Param.Value = useOldValues ? change.OldValue : change.NewValue;
            }
            if (CommittedByStore)
                Model.Store();
            else
                Model.Save();
        }
    }
}
