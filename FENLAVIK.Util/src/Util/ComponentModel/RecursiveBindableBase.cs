/*
 * Keeps each property's change notifier attached to whatever value the property currently holds.
 * Setters dispose the dispatcher stored under the property name, assign the new value, then build
 * a new dispatcher when the value can be watched. PropertyDispatchers holds at most one dispatcher
 * per name, or null once one has been disposed. Collection setters copy a plain ICollection into a
 * new ObservableCollection before taking the same path.
 */
namespace FENLAVIK.Util.ComponentModel
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public abstract class RecursiveBindableBase : BindableBase
    {
        /// <summary>
        /// Keyed by property name; a null value means the old dispatcher was disposed and nothing
        /// replaced it, so readers must allow null.
        /// </summary>
        protected Dictionary<string, IDisposable> PropertyDispatchers = new Dictionary<string, IDisposable>();

        /// <summary>
        /// A non-null value is copied, so storage never shares the caller's instance; passing the
        /// same ICollection again is not equal to the copy and replaces it again.
        /// </summary>
        protected virtual bool SetProperty<T>(ref System.Collections.ObjectModel.ObservableCollection<T> storage, System.Collections.Generic.ICollection<T> value, [CallerMemberName] String propertyName = null)
        {
            if (Object.Equals(storage, value))
            {
                return false;
            }

            if (value != null)
            {
                return SetProperty<T>(ref storage, new System.Collections.ObjectModel.ObservableCollection<T>(value), propertyName);
            }
            // The cast routes null to the ObservableCollection overload, so clearing goes through
            // the dispatcher logic instead of back into this method.
            return SetProperty<T>(ref storage, (System.Collections.ObjectModel.ObservableCollection<T>)null, propertyName);
        }

        protected virtual bool SetProperty<T>(ref System.Collections.ObjectModel.ObservableCollection<T> storage, System.Collections.ObjectModel.ObservableCollection<T> value, [CallerMemberName] String propertyName = null)
        {
            if (Object.Equals(storage, value))
            {
                return false;
            }

            // A handler can set Cancel to veto; storage and the dispatcher map then stay untouched
            // and false is returned.
            var valuechanging = this.OnPropertyChanging(this, propertyName, storage, value);
            if (!valuechanging.Cancel)
            {
                // Disposes the dispatcher built for the old collection while the name still maps
                // to it; registering afterwards overwrites that slot.
                UnregisterCollectionDispatcher(propertyName);
                var oldValue = storage;
                storage = value;
                var newValue = storage;
                // A null collection gets no dispatcher, so the slot stays null from unregistering.
                if (storage != null)
                {
                    RegisterCollectionDispatcher<T>(storage, propertyName);
                }
                OnPropertyChanged(this, propertyName, oldValue, newValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A value that doesn't implement INotifyPropertyValueChanged gets no dispatcher, leaving
        /// its slot null after the previous one is disposed.
        /// </summary>
        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
        {
            if (Object.Equals(storage, value))
            {
                return false;
            }
            var valuechanging = this.OnPropertyChanging(this, propertyName, storage, value);
            if (!valuechanging.Cancel)
            {
                UnregisterPropertyDispatcher(propertyName);
                var oldValue = storage;
                storage = value;
                var newValue = storage;
                RegisterPropertyDispatcher<T>(storage, propertyName);
                this.OnPropertyChanged(this, propertyName, oldValue, newValue);
                return true;
            }
            return false;
        }

        #region property dispatchers
        private void RegisterPropertyDispatcher<T>(T value, String propertyName)
        {
            INotifyPropertyValueChanged npvc;
            if (value != null && ((npvc = (value as INotifyPropertyValueChanged)) != null))
            {
                // The dispatcher is handed OnPropertyChanged as its callback.
                var dispatcher = new PropertyChangedDispatcher<T>(propertyName, npvc, OnPropertyChanged);
                PropertyDispatchers[propertyName] = dispatcher;
            }
        }

        private void UnregisterPropertyDispatcher(String propertyName)
        {
            IDisposable dispatcher;
            if (PropertyDispatchers.TryGetValue(propertyName, out dispatcher))
            {
                // The key is kept with a null value rather than removed; a later register
                // overwrites it.
                PropertyDispatchers[propertyName] = null;
                if (dispatcher != null)
                {
                    dispatcher.Dispose();
                }
            }
        }

        private void RegisterCollectionDispatcher<T>(System.Collections.ObjectModel.ObservableCollection<T> list, String propertyName)
        {
            if (list != null)
            {
                var dispatcher = new CollectionChangedDispatcher<T>(propertyName, list, this.OnPropertyChanged);
                PropertyDispatchers[propertyName] = dispatcher;
            }

        }

        /// <summary>
        /// Works on the same map as UnregisterPropertyDispatcher, so a name switched between
        /// collection and plain setters still has its old dispatcher disposed.
        /// </summary>
        private void UnregisterCollectionDispatcher(String propertyName)
        {
            IDisposable dispatcher;
            if (PropertyDispatchers.TryGetValue(propertyName, out dispatcher))
            {
                PropertyDispatchers[propertyName] = null;
                if (dispatcher != null)
                {
                    dispatcher.Dispose();
                }
            }
        }




        /// <summary>
        /// Null slots from earlier unregistering are skipped, and the map is emptied after disposal
        /// so no disposed dispatcher stays reachable before the base class clears its own handlers.
        /// </summary>
        protected override void ClearPropertyChangedHandlers()
        {
            foreach (var d in PropertyDispatchers)
            {
                if (d.Value != null)
                {
                    d.Value.Dispose();
                }
            }
            PropertyDispatchers.Clear();
            base.ClearPropertyChangedHandlers();
        }
        #endregion
    }

    public delegate void PropertyValueChangedEventHandler(object sender, PropertyValueChangedEventArgs e);
    public delegate void PropertyValueChangingEventHandler(object sender, PropertyValueChangingEventArgs e);
    #region event support interfaces

    /// <summary>
    /// A value implementing this gets a PropertyChangedDispatcher when assigned through the generic
    /// SetProperty.
    /// </summary>
    public interface INotifyPropertyValueChanged
    {

        event PropertyValueChangingEventHandler PropertyChanging;
        event PropertyValueChangedEventHandler PropertyChanged;
    }

    public interface IPropertyDispatcher : IDisposable
    {
        String PropertyName { get; set; }
    }

    #endregion

}
