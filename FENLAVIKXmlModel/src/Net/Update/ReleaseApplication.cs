/*
 * XML shape of an update list. Updates holds a mixed array of application entries, each with
 * required name, version and URI and optional type, release notes and an optional flag, all kept
 * as text.
 */
using System;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Net.Update {
    public class ReleaseApplication {

        [XmlElement(IsNullable=false)] public String Name {get;set;}
        [XmlElement(IsNullable=false)] public String Version {get;set;}
        [XmlElement(IsNullable=false)] public String Uri {get;set;}
        /// <summary>
        /// With IsNullable true, a null value is written as an element with xsi:nil. The required
        /// fields above just leave the element out.
        /// </summary>
        [XmlElement(IsNullable = true)] public String Type {get;set;}
        [XmlElement(IsNullable = true)] public String ReleaseInfo {get;set;}
        [XmlElement(IsNullable = true)] public String Optional {get;set;}
    }

    [XmlRoot(Namespace="", IsNullable=false)]
    public class Updates {
        /// <summary>
        /// On reading, "Application" elements become ReleaseApplication and "BetaApplication"
        /// elements become BetaApplication, in one array in document order. On writing, each item's
        /// runtime type picks its element name.
        /// </summary>
        [XmlElement("Application", typeof(ReleaseApplication))]
        [XmlElement("BetaApplication", typeof(BetaApplication))]
        public ReleaseApplication[] Applications {get;set;}
    }
}
