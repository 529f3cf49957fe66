using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace FENLAVIK.Util.ComponentModel
{
    /// <summary>
    /// Forwards changes from an observable collection, and from the items inside it, to the owner
    /// as property names in the form "Name[i].Prop".
    /// </summary>
    public class CollectionChangedDispatcher<T> : IPropertyDispatcher, IDisposable
    {
        private Func<object, string, object, object, PropertyValueChangedEventArgs> ParentOnPropertyChanged;
        public string PropertyName { get; set; }
        private ObservableCollection<T> List { get; set; }
        private Dictionary<string, PropertyChangedDispatcher<T>> PropertyDispatchers { get; set; } = new Dictionary<string, PropertyChangedDispatcher<T>>();

        public CollectionChangedDispatcher(string propertyName, ObservableCollection<T> list, Func<object, string, object, object, PropertyValueChangedEventArgs> parentOnPropertyChanged)
        {
            PropertyName = propertyName;
            List = list;
            list.CollectionChanged += List_CollectionChanged;

            ParentOnPropertyChanged = parentOnPropertyChanged;
            int index = 0;
            foreach (T item in list)
            {
                // Only items that implement INotifyPropertyValueChanged get a dispatcher; other
                // items have no key in the map.
                RegisterPropertyDispatcher(item, propertyName + "["+index.ToString()+"]");
                index++;
            }
        }

        public void List_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // The dispatchers at and above the new index move up one key first, so none is
                // overwritten.
                for (int index = List.Count - 1; index > e.NewStartingIndex; index--)
                    PutPropertyDispatcher(index, PropertyDispatcherAt(index - 1));
                PutPropertyDispatcher(e.NewStartingIndex, null);
                RegisterPropertyDispatcher(e.NewItems[0], PropertyName + "[" + e.NewStartingIndex.ToString() + "]");
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                UnregisterPropertyDispatcher(PropertyName + "[" + e.OldStartingIndex.ToString() + "]");
                int oldIndex = e.OldStartingIndex;
                // After a removal, the dispatchers above the gap move down one key. Example:
                // removing [1] from [0..3] moves [2] to [1] and [3] to [2], then drops the stale
                // key [3]. An item without a dispatcher leaves its new key empty.
                for (; oldIndex < List.Count; oldIndex++) //shift Property names
                {
                    PutPropertyDispatcher(oldIndex, PropertyDispatcherAt(oldIndex + 1));
                }
                PutPropertyDispatcher(oldIndex, null);
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                UnregisterPropertyDispatcher(PropertyName + "[" + e.OldStartingIndex.ToString() + "]");
                RegisterPropertyDispatcher(e.NewItems[0], PropertyName + "[" + e.NewStartingIndex.ToString() + "]");
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // The moved item's dispatcher is set aside, the ones between the two indexes move
                // one key towards the old index, and the moved one goes to the new index.
                PropertyChangedDispatcher<T> newValueDispatcher = PropertyDispatcherAt(e.OldStartingIndex);
                int step = e.NewStartingIndex > e.OldStartingIndex ? 1 : -1;
                for (int index = e.OldStartingIndex; index != e.NewStartingIndex; index += step)
                    PutPropertyDispatcher(index, PropertyDispatcherAt(index + step));
                PutPropertyDispatcher(e.NewStartingIndex, newValueDispatcher);

            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Every dispatcher goes, including those beyond an item that has none.
                foreach (PropertyChangedDispatcher<T> valueDispatcher in PropertyDispatchers.Values)
                {
                    valueDispatcher.Dispose();
                }
                PropertyDispatchers.Clear();
            }

            // Every collection change is reported as a change of the collection property itself,
            // with the list given as both the old and new value.
            ParentOnPropertyChanged?.Invoke(sender, PropertyName, List, List);
        }
        /// <summary>
        /// Overwrites any dispatcher already stored under the key without disposing it.
        /// </summary>
        private void RegisterPropertyDispatcher(object value, string propertyName)
        {
            if (value != null && value is INotifyPropertyValueChanged newValue)
            {
                PropertyChangedDispatcher<T> newValueDispatcher = new PropertyChangedDispatcher<T>(propertyName, newValue, ParentOnPropertyChanged);
                PropertyDispatchers[propertyName] = newValueDispatcher;
            }
        }

        private PropertyChangedDispatcher<T> PropertyDispatcherAt(int index)
        {
            PropertyDispatchers.TryGetValue(PropertyName + "[" + index.ToString() + "]", out PropertyChangedDispatcher<T> dispatcher);
            return dispatcher;
        }

        /// <summary>
        /// Stores the dispatcher under key [index], named after it, or leaves the key empty when
        /// the dispatcher is null. Nothing is disposed.
        /// </summary>
        private void PutPropertyDispatcher(int index, PropertyChangedDispatcher<T> dispatcher)
        {
            string propertyName = PropertyName + "[" + index.ToString() + "]";
            if (dispatcher == null)
            {
                PropertyDispatchers.Remove(propertyName);
                return;
            }
            PropertyDispatchers[propertyName] = dispatcher;
            dispatcher.ParentPropertyName = propertyName;
        }

        private void UnregisterPropertyDispatcher(string propertyName)
        {
            if (PropertyDispatchers.TryGetValue(propertyName, out PropertyChangedDispatcher<T> oldValueDispatcher))
            {
                PropertyDispatchers.Remove(propertyName);
                oldValueDispatcher.Dispose();
            }
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    List.CollectionChanged -= List_CollectionChanged;
                    // Removes every stored dispatcher, whatever its key.
                    foreach (string propertyName in new List<string>(PropertyDispatchers.Keys))
                    {
                        UnregisterPropertyDispatcher(propertyName);
                    }
                }
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
