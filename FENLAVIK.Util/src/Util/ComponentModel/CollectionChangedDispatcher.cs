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
                RegisterPropertyDispatcher(e.NewItems[0], PropertyName + "[" + e.NewStartingIndex.ToString() + "]");
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                UnregisterPropertyDispatcher(PropertyName + "[" + e.OldStartingIndex.ToString() + "]");
                int oldIndex = e.OldStartingIndex;
                PropertyChangedDispatcher<T> newValueDispatcher;
                // After a removal, the dispatchers above the gap move down one key. Example:
                // removing [1] from [0..3] moves [2] to [1] and [3] to [2], then drops the stale
                // key [3]. The loop stops at the first missing key, so an item without a
                // dispatcher ends the shifting early.
                while (PropertyDispatchers.TryGetValue(PropertyName + "[" + (oldIndex + 1).ToString() + "]", out newValueDispatcher)) //shift Property names
                {
                    PropertyDispatchers[PropertyName + "[" + (oldIndex).ToString() + "]"] = newValueDispatcher;
                    newValueDispatcher.ParentPropertyName = PropertyName + "[" + (oldIndex).ToString() + "]";
                    oldIndex++;
                }
                PropertyDispatchers.Remove(PropertyName + "[" + (oldIndex).ToString() + "]");
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                UnregisterPropertyDispatcher(PropertyName + "[" + e.OldStartingIndex.ToString() + "]");
                RegisterPropertyDispatcher(e.NewItems[0], PropertyName + "[" + e.NewStartingIndex.ToString() + "]");
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // Swaps the dispatchers at the two indexes; this throws if either index has no
                // dispatcher.
                PropertyChangedDispatcher<T> newValueDispatcher = PropertyDispatchers[PropertyName + "[" + e.OldStartingIndex.ToString() + "]"];
                PropertyChangedDispatcher<T> oldValueDispatcher = PropertyDispatchers[PropertyName + "[" + e.NewStartingIndex.ToString() + "]"];

                PropertyDispatchers[PropertyName + "[" + e.OldStartingIndex.ToString() + "]"] = oldValueDispatcher;
                PropertyDispatchers[PropertyName + "[" + e.NewStartingIndex.ToString() + "]"] = newValueDispatcher;

                oldValueDispatcher.ParentPropertyName = PropertyName + "[" + e.OldStartingIndex.ToString() + "]";
                newValueDispatcher.ParentPropertyName = PropertyName + "[" + e.NewStartingIndex.ToString() + "]";

            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                int index = 0;
                PropertyChangedDispatcher<T> valueDispatcher;
                // Stops at the first index with no dispatcher, so entries beyond that gap remain
                // registered.
                while (PropertyDispatchers.TryGetValue(PropertyName + "[" + (index).ToString() + "]", out valueDispatcher))
                {
                    PropertyDispatchers.Remove(PropertyName + "[" + index.ToString() + "]");
                    valueDispatcher.Dispose();
                    index++;
                }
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
                    int index = 0;
                    // Removes dispatchers by index for the current item count.
                    foreach (T item in List)
                    {
                        UnregisterPropertyDispatcher(PropertyName + "[" + index.ToString() + "]");
                        index++;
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
