/*
 * Standard PropertyChangedEventArgs extended with the old and new values, so it fits wherever the
 * base type is expected. IsProperty compares names ordinally and throws if PropertyName is null.
 */
using System.ComponentModel;

namespace FENLAVIK.Util.ComponentModel 
{
    public class PropertyValueChangedEventArgs : PropertyChangedEventArgs
    {
        public virtual object OldValue { get; private set; }
        public virtual object NewValue { get; private set; }

        public PropertyValueChangedEventArgs(string propertyName, object oldValue, object newValue) : base(propertyName)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public bool IsProperty(string name)
        {
            return PropertyName.Equals(name);
        }
    }
}
