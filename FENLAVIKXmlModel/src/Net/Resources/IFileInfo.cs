using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Net.Resources
{
    /// <summary>
    /// Use as a base class for any type File manipulation.
    /// </summary>
    public interface IFileInfo : ICloneable, IComparable<IFileInfo>, IFileInfoVisitee
    {
        string AbsolutePath { get; set; }
        string OSPath { get; }
        string Name { get; set; }
        int Version { get; set; }
    }
}
