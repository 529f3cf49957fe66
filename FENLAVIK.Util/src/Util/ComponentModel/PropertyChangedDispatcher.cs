/*
 * Forwards the PropertyChanged events of one child object to a parent callback, adding
 * ParentPropertyName in front of the child's property name so the parent sees a dotted path. It
 * subscribes in the constructor and unsubscribes on the first Dispose. ParentPropertyName can be
 * reassigned at any time, and later events use the new name.
 */
using System;

namespace FENLAVIK.Util.ComponentModel
{
    public class PropertyChangedDispatcher<T> : IDisposable
    {
        private Func<object, string, object, object, PropertyValueChangedEventArgs> ParentOnPropertyChanged;
        public string ParentPropertyName { get; set; }
        public INotifyPropertyValueChanged Value { get; private set; }

        public PropertyChangedDispatcher(string parentPropertyName, INotifyPropertyValueChanged value, Func<object, string, object ,object, PropertyValueChangedEventArgs> parentOnPropertyChanged)
        {
            ParentPropertyName = parentPropertyName;
            Value = value;
            Value.PropertyChanged += Value_PropertyChanged;
            ParentOnPropertyChanged = parentOnPropertyChanged;
        }

        private void Value_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Example: with ParentPropertyName "Items[2]", a child change of "Name" reaches the
            // callback as "Items[2].Name" with the child's old and new values. A null callback
            // drops the event.
            ParentOnPropertyChanged?.Invoke(sender, ParentPropertyName + "." + e.PropertyName, e.OldValue, e.NewValue);
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Value.PropertyChanged -= Value_PropertyChanged;
                }
                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
        #endregion
    }
}
