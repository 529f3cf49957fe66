/*
 * Holds a rows-by-columns grid of values and reports edits to listeners in batches. The indexer
 * setter stores a differing value, records the edit in a pending list while EventsEnabled is true,
 * and calls TriggerEvents. TriggerEvents raises TableValuesChanged with the whole list and then
 * clears it. While EventsCachingEnabled is true, edits pile up without being raised, and switching
 * caching off flushes them as one event. Reset swaps in a new default-filled array but keeps any
 * pending changes.
 */
using System.Collections.Generic;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    public class TableCache<T> : INotifyTableValuesChanged<T>
    {
        private T[,] Data { get; set; }
        public int Rows { get; set; }
        public int Columns { get; set; }
        private List<TableValueChange<T>> Changes { get; set; } = new List<TableValueChange<T>>();
        public bool EventsEnabled { get; set; } = true;
        public bool eventsCachingEnabled = false;

        public TableCache(int rows, int columns)
        {
            Rows = rows;
            Columns = columns;
            Data = new T[rows, columns];
        }

        public void Reset(int rows, int columns)
        {
            Rows = rows;
            Columns = columns;
            Data = new T[rows, columns];
        }


        public event TableValuesChangedEventHandler<T> TableValuesChanged;

        public bool EventsCachingEnabled
        {
            get { return this.eventsCachingEnabled; }
            set
            {
                if (this.eventsCachingEnabled != value)
                {
                    this.eventsCachingEnabled = value;
                    // Turning caching on does nothing here, because TriggerEvents refuses to fire
                    // while caching is on; turning it off delivers everything recorded meanwhile.
                    TriggerEvents(); // Trigger events when caching state changes
                }
            }
        }

        public T this[int row, int col]
        {
            get { return Data[row, col]; }
            set
            {
                // Writing a value equal to the current one is ignored, so it neither records a
                // change nor raises an event.
                if (!Equals(Data[row, col], value))
                {
                    T oldValue = Data[row, col];
                    Data[row, col] = value;
                    // With events disabled the cell is still updated, but no change is recorded
                    // and TriggerEvents raises nothing.
                    if (EventsEnabled)
                        Changes.Add(new TableValueChange<T>(row, col, oldValue, value));
                    TriggerEvents();
                }
            }
        }

        public void TriggerEvents()
        {
            if (EventsEnabled && !EventsCachingEnabled && Changes.Count > 0)
            {
                TableValuesChanged?.Invoke(this, new TableValuesChangedEventArgs<T>(Changes));
                // The event args copy the list, so clearing it here leaves what handlers received
                // intact.
                Changes.Clear();
            }
        }
    }
}
