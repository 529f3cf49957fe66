/*
 * Describes a product, model and version, and decides whether they match another triple, ignoring
 * letter case. Product and version must be equal. The model matches when it is equal or when this
 * instance's model is "GENERIC". Clone copies the three strings into a new instance through the
 * protected constructor.
 */
using System;

using System.Xml.Serialization;

using FENLAVIK.Util.Xml;

namespace FENLAVIK.Xml.Model.Net.Resources
{
    [Serializable]
    [XmlRoot("DEFInfo", Namespace="")]
    public class DEFInfo : ICloneable
    {
        [XmlElement("ProductName")]
        public string ProductName { get; set; }

        [XmlElement("ModelName")]
        public string ModelName { get; set; }

        [XmlElement("Version")]
        public string Version { get; set; }

        /// <summary>
        /// A model name that matches every model when it appears on this instance; it has no effect
        /// when it appears only in the argument.
        /// </summary>
        private readonly string GENERIC_MODEL_NAME = "GENERIC";

        public DEFInfo()
        {
        }

        protected DEFInfo(DEFInfo info)
        {
            this.ProductName = info.ProductName;
            this.ModelName = info.ModelName;
            this.Version = info.Version;
        }

        public bool IsCompatibleWith(DEFInfo ecuInfo) {
            // A null argument counts as incompatible and does not throw.
            if (ecuInfo != null) {
                return this.IsCompatibleWith(ecuInfo.ProductName, ecuInfo.ModelName, ecuInfo.Version);
            }
            return false;
        }

        /// <summary>
        /// This instance's three properties must be non-null, or Equals throws. Null arguments just
        /// compare as unequal. Example: this "X"/"generic"/"1.2" against "x"/"ABC"/"1.2" gives
        /// true; against version "1.3" it gives false.
        /// </summary>
        public bool IsCompatibleWith(string productName, string modelName, string version)
        {
            bool productCompatible = this.ProductName.Equals(productName, StringComparison.OrdinalIgnoreCase);
            bool modelCompatible = this.ModelName.Equals(GENERIC_MODEL_NAME, StringComparison.OrdinalIgnoreCase)
                                    || this.ModelName.Equals(modelName, StringComparison.OrdinalIgnoreCase);
            bool versionCompatible = this.Version.Equals(version, StringComparison.OrdinalIgnoreCase);

            return productCompatible && modelCompatible && versionCompatible;
        }

        public override string ToString()
        {
            return "[ProductName=" + this.ProductName
                            + " ModelName=" + this.ModelName
                            + " Version=" + this.Version + "]";
        }

        public object Clone()
        {
            return new DEFInfo(this);
        }
    }
}
