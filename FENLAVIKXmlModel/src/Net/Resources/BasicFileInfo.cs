/*
 * Abstract base holding the path, name and integer version that file descriptions share,
 * serialized as the Path, Name and Version elements. The protected constructor copies these three
 * values from another instance.
 */
using System;


using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Net.Resources
{
    public abstract class BasicFileInfo
    {
        [XmlElement("Path")]
        public string AbsolutePath { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Version")]
        public int Version { get; set; }

        public BasicFileInfo()
        {
        }

        /// <summary>
        /// Used by subclass copy constructors to support Clone.
        /// </summary>
        protected BasicFileInfo(BasicFileInfo file)
        {
            this.AbsolutePath = file.AbsolutePath;
            this.Name = file.Name;
            this.Version = file.Version;
        }
    }
}
