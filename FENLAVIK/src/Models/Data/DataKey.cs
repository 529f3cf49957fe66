using System.Xml.Serialization;

namespace FENLAVIK.Models.Data
{
    /// <summary>
    /// Names the role of a data item (for example the RPM link) independently of its id. Keys are
    /// equal when their names are.
    /// </summary>
    public class DataKey
    {
        [XmlText]
        public string Name { get; set; }

        public DataKey()
        {
        }

        public DataKey(string name)
        {
            Name = name;
        }

        public override bool Equals(object obj)
        {
            return obj is DataKey other && string.Equals(Name, other.Name);
        }

        public override int GetHashCode()
        {
            return Name?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
