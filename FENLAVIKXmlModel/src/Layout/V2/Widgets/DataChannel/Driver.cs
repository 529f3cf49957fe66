/*
 * Models a driver binding that carries only the inherited 16-bit Id, and supports visitor dispatch
 * and cloning through a copy constructor that relies on DataId to copy that Id.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Util.ComponentModel;
using System;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel
{
    /// <summary>
    /// Driver binding. It carries only the inherited Id.
    /// </summary>
    [Serializable]
    [XmlRoot]
    public class Driver : DataId
    {
        public override T Accept<T>(IDataIdVisitor<T> visitor) { return visitor.Visit(this); }

        public Driver() : base() { }
        protected Driver(Driver obj) : base(obj)
        {
        }

        public override object Clone()
        {
            // The copy is a separate Driver instance that holds the same Id.
            return new Driver(this);
        }
    }
}
