/*
 * A concrete file description serialized under the root element "File". It keeps AbsolutePath in
 * resource form, using PathSeparatorChar, and converts between that form and the operating
 * system's separator. Instances are ordered by Version alone. Clone and Accept are virtual so
 * subclasses return their own type and visitor overload.
 */
using System;

using System.Xml.Serialization;

using FENLAVIK.Util.Xml;

namespace FENLAVIK.Xml.Model.Net.Resources
{
    [Serializable]
    [XmlRoot("File", Namespace="")]
    public class FileInfo : BasicFileInfo, IFileInfo, ICloneable, IComparable<IFileInfo>, IFileInfoVisitee
    {
        [XmlIgnore]
        public string OSPath 
        {
            get
            {
                // Worked out on every read and never serialized. For example, if PathSeparatorChar
                // is '/' and the system separator is '\\', then "a/b.txt" becomes "a\\b.txt".
                return this.AbsolutePath.Replace(PathSeparatorChar, System.IO.Path.DirectorySeparatorChar);
            }
        }
        
        public FileInfo() : base()
        {
        }

        protected FileInfo(FileInfo file) : base(file)
        {
        }

        public virtual object Clone()
        {
            return new FileInfo(this);
        }

        public virtual T Accept<T>(IFileInfoVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        public int CompareTo(IFileInfo other) 
        {
            // Only Version is compared, so files with different names or paths but the same
            // version sort as equal.
            return this.Version.CompareTo(other.Version);
        }

        /// <summary>
        /// Does the opposite of ToOsPath, so a round trip gives back the original when the text
        /// contains only one kind of separator.
        /// </summary>
        public static string ToResourcePath(string osPath)
        {
            return osPath.Replace(System.IO.Path.DirectorySeparatorChar, PathSeparatorChar);
        }

        public static string ToOsPath(string resourcePath)
        {
            return resourcePath.Replace(PathSeparatorChar, System.IO.Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Taken from FolderInfo&lt;FileInfo&gt;, so file and folder paths use the same separator.
        /// </summary>
        [XmlIgnore]
        public static readonly char PathSeparatorChar = FolderInfo<FileInfo>.PathSeparatorChar;
    }
}
