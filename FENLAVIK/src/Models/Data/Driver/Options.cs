/*
 * Describes, for XmlSerializer, the shape of validation options: per-group default values and a
 * list of exception rules, each with a Group and a Value attribute. The abstract base hides its
 * two list properties with XmlIgnore. Each concrete subclass overrides them with
 * XmlArray/XmlArrayItem mappings, so the element name of each rule comes from its runtime
 * Validation<T> subclass. The float variant accepts one more rule kind, AllowMultipleDuplicates,
 * than the ushort variant.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Models.Data.Driver
{
    [XmlRoot()]
    public abstract class ValidationOptions<T>
    {
        #region Properties
        /// <summary>
        /// Ignored on the base so that only the override's mapping, which lists the concrete rule
        /// types, is used for this list.
        /// </summary>
        [XmlIgnore]
        public abstract List<Validation<T>> Exceptions { get; set; }
        [XmlElement()]
        public bool CheckDuplicates { get; set; }
    
        [XmlIgnore]    
        public abstract List<DefaultValue<T>> DefaultValues{ get; set; }
        

        #endregion
    }

    [XmlRoot()]
    public class ConfigValidationOptions : ValidationOptions<float>
    {
        #region Properties
        [XmlArray("DefaultValues")]
        [XmlArrayItem("DefaultValue", typeof(DefaultValue<float>))]
        public override List<DefaultValue<float>> DefaultValues { get; set; }

        /// <summary>
        /// Each XmlArrayItem ties one element name to one concrete rule type. An element name not
        /// listed here is not read into the list.
        /// </summary>
        [XmlArray("Exceptions")]
        [XmlArrayItem("AllowMultipleDuplicates", typeof(AllowMultipleDuplicates<float>))]
        [XmlArrayItem("AllowIndex", typeof(AllowIndex<float>))]
        [XmlArrayItem("AllowValue", typeof(AllowValue<float>))]
        [XmlArrayItem("DenyValue", typeof(DenyValue<float>))]
        [XmlArrayItem("DenyIndex", typeof(DenyIndex<float>))]
        public override List<Validation<float>> Exceptions { get; set; }
        #endregion
    }

    [XmlRoot()]
    public class DataLinkValidationOptions : ValidationOptions<ushort>
    {
        #region Properties
        [XmlArray("DefaultValues")]
        [XmlArrayItem("DefaultValue", typeof(DefaultValue<ushort>))]
        public override List<DefaultValue<ushort>> DefaultValues { get; set; }

        /// <summary>
        /// AllowMultipleDuplicates is not mapped for ushort options, so that element is not read
        /// into this list.
        /// </summary>
        [XmlArray("Exceptions")]
        [XmlArrayItem("AllowIndex", typeof(AllowIndex<ushort>))]
        [XmlArrayItem("AllowValue", typeof(AllowValue<ushort>))]
        [XmlArrayItem("DenyValue", typeof(DenyValue<ushort>))]
        [XmlArrayItem("DenyIndex", typeof(DenyIndex<ushort>))]
        public override List<Validation<ushort>> Exceptions { get; set; }
        #endregion
    }

    #region Exceptions
    /// <summary>
    /// The rule subclasses add no members; the rule kind is carried only by the runtime type, which
    /// the XmlArrayItem mappings turn into an element name.
    /// </summary>
    [XmlRoot("AllowMultipleDuplicates")]
    public class AllowMultipleDuplicates<T> : Validation<T>
    {
    }

    [XmlRoot("AllowIndex")]
    public class AllowIndex<T> : Validation<T>
    {
    }

    [XmlRoot("AllowValue")]
    public class AllowValue<T> : Validation<T>
    {
    }

    [XmlRoot("DenyIndex")]
    public class DenyIndex<T> : Validation<T>
    {
    }

    [XmlRoot("DenyValue")]
    public class DenyValue<T> : Validation<T>
    {
    }

    [XmlRoot("Validation")]
    public abstract class Validation<T>
    {
        #region Properties
        /// <summary>
        /// Unqualified form writes the attribute with no namespace prefix.
        /// </summary>
        [XmlAttribute("Group", Form =  XmlSchemaForm.Unqualified)]
        public string Group { get; set; }

        [XmlAttribute("Value", Form =  XmlSchemaForm.Unqualified)]
        public T Value { get; set; }

        #endregion
    }
    #endregion

    #region DefaultValues
    [XmlRoot("DefaultValue")]
    public class DefaultValue<T>
    {
        #region Properties
        [XmlAttribute("Group", Form =  XmlSchemaForm.Unqualified)]
        public string Group { get; set; }

        [XmlAttribute("Value", Form = XmlSchemaForm.Unqualified)]
        public T Value { get; set; }
        #endregion
    }
    #endregion

    #region ComboBoxOption
    [XmlRoot("ComboBoxOption")]
    public struct ComboBoxOption
    {
        [XmlElement("id")]
        public ushort Id { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }

        /// <summary>
        /// Returns Name, so anything that shows the item through ToString shows the name; a default
        /// struct has a null Name and Id 0.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
    #endregion
}
