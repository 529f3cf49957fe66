/*
 * A file description that also carries a DEFInfo, serialized under the root element "File". Clone
 * goes through the protected copy constructor, which also clones the DEFInfo, and Accept sends the
 * visitor to its DEFFileInfo overload.
 */
using System;

using System.Xml.Serialization;

using FENLAVIK.Util.Xml;

namespace FENLAVIK.Xml.Model.Net.Resources
{
    [Serializable]
    [XmlRoot("File", Namespace="")]
    public class DEFFileInfo : FileInfo
    {
        [XmlElement("DEFInfo")]
        public DEFInfo DEFInfo
        {
            get;
            set;
        }

        public DEFFileInfo()
        {
        }

        protected DEFFileInfo(DEFFileInfo file) : base(file)
        {
            // A null DEFInfo stays null in the copy. Otherwise the copy gets its own clone, so
            // changing one instance's DEFInfo does not affect the other.
            if(file.DEFInfo != null)
            {
                this.DEFInfo = (DEFInfo)file.DEFInfo.Clone();
            }
        }

        public override object Clone()
        {
            return new DEFFileInfo(this);
        }

        public override T Accept<T>(IFileInfoVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        public override string ToString()
        {
            return string.Format("[Name={0} Path={1} Version={2} DEFInfo={3}]", this.Name, this.AbsolutePath, Version, this.DEFInfo.ToString());
        }
    }
}
