using System;
using FENLAVIK.Xml.Model.Layout.V2;

namespace FENLAVIK.Xml.Layout
{
    /// <summary>
    /// The purpose of this interface is to convert a layout version 1 into a layout version 2
    /// </summary>
    public interface ILayoutConverter
    {
        /// <summary>
        /// Builds a V2 layout from an older-format layout.
        /// </summary>
        Model.Layout.V2.Layout Convert(Model.Layout.V1.Layout layout);
    }
}
