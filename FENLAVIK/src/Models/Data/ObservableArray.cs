using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FENLAVIK.Models.Data
{
    /// <summary>
    /// A fixed-length array that reports value changes and remembers which indices changed since
    /// the last ResetDirtyFlags. With EventsEnabled false, changes are still tracked but not raised;
    /// switching events back on raises them as one event.
    /// </summary>
    public class ObservableArray<T> : IEnumerable<T>
    {
        private T[] values;
        private bool[] dirty;
        private List<ArrayValueChange<T>> held = new List<ArrayValueChange<T>>();
        private bool eventsEnabled = true;

        public event ArrayValuesChangedEventHandler<T> ArrayValuesChanged;

        public bool EventsEnabled
        {
            get { return eventsEnabled; }
            set
            {
                eventsEnabled = value;
                if (value && held.Count > 0)
                {
                    var changes = held;
                    held = new List<ArrayValueChange<T>>();
                    OnArrayValuesChanged(changes);
                }
            }
        }

        public ObservableArray(int length)
        {
            values = new T[length];
            dirty = new bool[length];
        }

        public int Length => values.Length;

        public T this[int index]
        {
            get { return values[index]; }
            set
            {
                var change = Set(index, value);
                if (change != null)
                {
                    OnArrayValuesChanged(new[] { change });
                }
            }
        }

        /// <summary>
        /// Keeps the values that still fit; new elements start at default(T) and clean.
        /// </summary>
        public void Resize(int length)
        {
            Array.Resize(ref values, length);
            Array.Resize(ref dirty, length);
        }

        /// <summary>
        /// Takes the length and values of source, raising one event for the values that changed.
        /// </summary>
        public void CopyFrom(T[] source)
        {
            source = source ?? new T[0];
            if (source.Length != values.Length)
            {
                Resize(source.Length);
            }
            var changes = new List<ArrayValueChange<T>>();
            for (int i = 0; i < source.Length; i++)
            {
                var change = Set(i, source[i]);
                if (change != null)
                {
                    changes.Add(change);
                }
            }
            if (changes.Count > 0)
            {
                OnArrayValuesChanged(changes);
            }
        }

        public T[] ToArray()
        {
            return (T[])values.Clone();
        }

        /// <summary>
        /// The changed indices with their current values, in index order.
        /// </summary>
        public List<Tuple<int, T>> GetDirtyValues()
        {
            return Enumerable.Range(0, values.Length).Where(i => dirty[i]).Select(i => Tuple.Create(i, values[i])).ToList();
        }

        public void ResetDirtyFlags()
        {
            Array.Clear(dirty, 0, dirty.Length);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)values).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }

        private ArrayValueChange<T> Set(int index, T value)
        {
            T old = values[index];
            if (EqualityComparer<T>.Default.Equals(old, value))
            {
                return null;
            }
            values[index] = value;
            dirty[index] = true;
            return new ArrayValueChange<T>(index, old, value);
        }

        private void OnArrayValuesChanged(IEnumerable<ArrayValueChange<T>> changes)
        {
            if (EventsEnabled)
            {
                ArrayValuesChanged?.Invoke(this, new ArrayValuesChangedEventArgs<T>(changes));
            }
            else
            {
                held.AddRange(changes);
            }
        }
    }
}
