/*
 * Keeps a list of items in a SynchronizedCollection and reports adds, removals, replacements and
 * clears through CollectionChanged. Each mutator changes the list and builds its event arguments
 * while holding SyncRoot. It raises the event only after the lock is released, so handlers run
 * without holding it. Readers such as Count, First, Last and ElementAt take the same lock. Callers
 * can lock SyncRoot themselves to group several calls into one consistent step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace FENLAVIK.UI.Model
{
    public class DataModel<T> : IDataModel<T>, INotifyCollectionChanged
    {
        protected SynchronizedCollection<T> DataItems { get; private set; }
        /// <summary>
        /// Builds a new read-only wrapper on each access. It wraps the live collection rather than
        /// a copy, so later changes show through it.
        /// </summary>
        public ReadOnlyCollection<T> Items => new ReadOnlyCollection<T>(DataItems);
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public object SyncRoot => DataItems.SyncRoot;
        public DataModel()
        {
            DataItems = new SynchronizedCollection<T>();
        }

        public virtual void Add(T item)
        {
            NotifyCollectionChangedEventArgs args;
            lock (DataItems.SyncRoot)
            {
                // The count before the add is the new item's index; with three items already
                // present, the event reports index 3.
                var oldIndex = DataItems.Count;
                DataItems.Add(item);
                args = new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add, item, oldIndex);
            }
            CollectionChanged?.Invoke(this, args);
        }

        public virtual void AddRange(IEnumerable<T> items)
        {
            NotifyCollectionChangedEventArgs args;
            List<T> newItems = new List<T>();
            lock (SyncRoot)
            {
                // The starting index is the count before the batch, so the event reports the new
                // items as one contiguous block from that position.
                var oldIndex = DataItems.Count;
                foreach (var item in items)
                {
                    DataItems.Add(item);
                }
                newItems.AddRange(items);
                args = new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add, newItems, oldIndex);
            }
            CollectionChanged?.Invoke(this, args);
        }

        public virtual void Remove(T item)
        {
            NotifyCollectionChangedEventArgs args = null;
            lock (DataItems.SyncRoot)
            {
                // The index must be read before removal, because the item's position is gone
                // afterwards. It is the position of the first match, and the event is raised only
                // if an item was actually removed.
                var oldIndex = DataItems.IndexOf(item);
                if (DataItems.Remove(item))
                {
                    args = new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Remove, item, oldIndex);
                }
            }
            if (args != null)
            {
                CollectionChanged?.Invoke(this, args);
            }
        }

        public virtual void RemoveRange(IEnumerable<T> items)
        {
            NotifyCollectionChangedEventArgs args;
            List<T> itemsRemoved = new List<T>();
            lock (SyncRoot)
            {
                var oldIndex = DataItems.Count;
                foreach (var item in items)
                {
                    if (DataItems.Remove(item))
                    {
                        itemsRemoved.Add(item);
                    }
                }
                // The event carries the removed items without an index. It is raised even when
                // none of the given items were present, in which case the list is empty.
                args = new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Remove, itemsRemoved);
            }
            CollectionChanged?.Invoke(this, args);
        }

        public virtual void Set(IEnumerable<T> items)
        {
            NotifyCollectionChangedEventArgs args;
            List<T> itemsAdded = new List<T>();
            lock (SyncRoot)
            {
                DataItems.Clear();
                foreach (var item in items)
                {
                    DataItems.Add(item);
                }
                itemsAdded.AddRange(items);
                // Set replaces the whole contents, so listeners get a Reset rather than per-item
                // changes and must reread Items.
                args = new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Reset);
            }
            CollectionChanged?.Invoke(this, args);
        }

        public virtual void Clear()
        {
            NotifyCollectionChangedEventArgs args;
            lock (SyncRoot)
            {
                DataItems.Clear();
                args = new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Reset);

            }
            CollectionChanged?.Invoke(this, args);
        }

        public virtual int Count()
        {
            lock (SyncRoot)
            {
                return DataItems.Count;
            }
        }

        public virtual T First()
        {
            lock (SyncRoot)
            {
                // Throws, as LINQ First does, when the collection is empty; Last behaves the same
                // way.
                return DataItems.First();
            }
        }

        public virtual T Last()
        {
            lock (SyncRoot)
            {
                return DataItems.Last();
            }
        }

        public virtual T ElementAt(int index)
        {
            lock (SyncRoot)
            {
                // An index outside 0..Count-1 throws.
                return DataItems.ElementAt(index);
            }
        }
    }
}
