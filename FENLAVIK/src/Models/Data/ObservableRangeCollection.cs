using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace FENLAVIK.Models.Data
{
    /// <summary>
    /// An ObservableCollection that adds or removes many items with one Reset notification.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Items.Add(item);
            }
            OnReset();
        }

        /// <summary>
        /// Removes the items from index to the end.
        /// </summary>
        public void RemoveFrom(int index)
        {
            while (Items.Count > index && Items.Count > 0)
            {
                Items.RemoveAt(Items.Count - 1);
            }
            OnReset();
        }

        private void OnReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
