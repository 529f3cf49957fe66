using System.Linq;
using System.Reflection;

namespace FENLAVIK.Comms.Messages.Enumerations
{
    /// <summary>
    /// Base of the class-style enumerations of the protocol (type, class, command, status). Every
    /// value is one shared static instance, so values compare by reference.
    /// </summary>
    public abstract class Enumeration
    {
        public byte Value { get; }

        public string Name { get; }

        public string Description { get; }

        protected Enumeration(byte value, string name) : this(value, name, null) { }

        protected Enumeration(byte value, string name, string description)
        {
            Value = value;
            Name = name;
            Description = description;
        }

        /// <summary>
        /// The shared instance of T whose Value is value, or null when T defines none.
        /// </summary>
        public static T FromValue<T>(byte value) where T : Enumeration
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .Select(field => field.GetValue(null) as T)
                .FirstOrDefault(item => item != null && item.Value == value);
        }

        public static explicit operator byte(Enumeration e)
        {
            return e.Value;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
