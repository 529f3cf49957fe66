/*
 * The contract for a version 2 layout. It exposes a version string, its settings and its tabs
 * through methods rather than properties, and ICloneable lets it be copied.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.General;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V2
{
    public interface ILayout : ICloneable
    {
        string GetVersion();
        ISettings GetSettings();
        Tab[] GetTabs();
    }
}
