/*
 * Maps an XML update list to objects with XmlSerializer. Updates is the root, and each Application
 * or BetaApplication child becomes an entry in Applications of the matching type. Name, Version
 * and Uri are non-nullable, so null values are omitted. Type, ReleaseInfo and Optional are
 * nullable, so null values are written as nil elements.
 */
using System;
using System.Xml.Serialization;

namespace FENLAVIK.Models.Update
{
  [XmlRoot(Namespace="", IsNullable=false)]
  public class Updates 
  {
     /// <summary>
     /// The element name selects the type when reading. When writing, each entry's type selects the
     /// element name.
     /// </summary>
     [XmlElement("Application", typeof(ReleaseApplication))]
     [XmlElement("BetaApplication", typeof(BetaApplication))]
     public ReleaseApplication[] Applications
     {
        get;
        set;
     }

  }

  public class ReleaseApplication
  {
     [XmlElement(IsNullable = false)]
     public string Name
     {
        get;
        set;
     }

    [XmlElement(IsNullable = false)]
    public string Version
    {
      get;
      set;
    }

    [XmlElement(IsNullable = false)]
    public string Uri
    {
      get;
      set;
    }

    [XmlElement(IsNullable = true)]
    public string Type
    {
      get;
      set;
    }

    [XmlElement(IsNullable = true)]
    public string ReleaseInfo
    {
      get;
      set;
    }

     [XmlElement(IsNullable = true)]
     public string Optional
     {
        get;
        set;
     }
  }
}
