/*
 * Base class for bindable objects. SetProperty writes a backing field and raises PropertyChanged
 * under the calling property's name, but only when object.Equals reports a different value.
 */
using System;
using System.Runtime.CompilerServices;

namespace FENLAVIK.Callbacks
{
    public abstract class PropertyChangeBindableBase : System.ComponentModel.INotifyPropertyChanged
    {
        public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values return false without notifying, so setting the same value twice raises
            // only one event.
            if (object.Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
