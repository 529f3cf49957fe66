/*
 * Declares a list with add, remove, replace-all, clear and positional reads, and reports changes
 * through INotifyCollectionChanged. Items is a ReadOnlyCollection, so callers change the list only
 * through these methods.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace FENLAVIK.UI.Model
{
    /// <summary>
    /// A thread-safe list of items that reports its changes.
    /// </summary>
    public interface IDataModel<T> : INotifyCollectionChanged
    {
        ReadOnlyCollection<T> Items { get; }
        object SyncRoot { get; }
        void Add(T item);
        void AddRange(IEnumerable<T> items);
        void Remove(T item);
        void RemoveRange(IEnumerable<T> items);
        void Set(IEnumerable<T> items);
        void Clear();
        int Count();
        T First();
        T Last();
        T ElementAt(int index);
    }
}
