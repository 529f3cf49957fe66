/*
 * A data source that holds only the Id it inherits from DataId. Its copy constructor adds nothing
 * to the base copy, and Clone returns a new Table with the same Id.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Util.ComponentModel;
using System;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel
{
    [Serializable]
    [XmlRoot]
    public class Table : DataId
    {
        public override T Accept<T>(IDataIdVisitor<T> visitor) { return visitor.Visit(this); }

        public Table() : base() { }
        protected Table(Table obj) : base(obj)
        {
        }

        public override object Clone()
        {
            return new Table(this);
        }
    }
}
