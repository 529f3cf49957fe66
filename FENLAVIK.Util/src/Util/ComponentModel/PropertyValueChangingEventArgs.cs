/*
 * Args for the before-change event: the name, the old and new values, and a Cancel flag that
 * starts false and that a handler sets to veto the change. IsProperty compares names ordinally and
 * throws on a null PropertyName.
 */
namespace FENLAVIK.Util.ComponentModel
{
    public class PropertyValueChangingEventArgs
    {
        public virtual string PropertyName { get; }
        public virtual object OldValue { get; private set; }
        public virtual object NewValue { get; private set; }
        public virtual bool Cancel { get; set; }

        public PropertyValueChangingEventArgs(string propertyName, object oldValue, object newValue)
        {
            PropertyName = propertyName;
            OldValue = oldValue;
            NewValue = newValue;
            Cancel = false;
        }

        public bool IsProperty(string name)
        {
            return PropertyName.Equals(name);
        }
    }
}
