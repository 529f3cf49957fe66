/*
 * Carries the changes that ObservableArray raises as one event, whether from a single indexer
 * write, a CopyFrom or held changes released by EventsEnabled; each ArrayValueChange pairs one
 * index with its old and new value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLAVIK.Models.Data
{
    /// <summary>
    /// The values of an ObservableArray that one change replaced.
    /// </summary>
    public class ArrayValuesChangedEventArgs<T> : EventArgs
    {
        public IEnumerable<ArrayValueChange<T>> Values { get; }

        public ArrayValuesChangedEventArgs(IEnumerable<ArrayValueChange<T>> values)
        {
            // ToList copies the changes once at construction, so a lazy sequence is not
            // re-enumerated and every handler sees the same fixed list.
            Values = values.ToList();
        }
    }

    public class ArrayValueChange<T>
    {
        public int Index { get; }
        public T OldValue { get; }
        public T NewValue { get; }

        public ArrayValueChange(int index, T oldValue, T newValue)
        {
            Index = index;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
