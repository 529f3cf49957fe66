/*
 * The base for the data sources a version 2 widget refers to. It holds one bindable ushort Id,
 * serialized as an unqualified element. Each subclass implements Accept by passing itself to the
 * matching IDataIdVisitor overload, and implements Clone through a copy constructor that chains to
 * the one here.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Util.ComponentModel;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel
{
    public interface IDataId : ICloneable
    {
        T Accept<T>(IDataIdVisitor<T> visitor);
    }

    [Serializable]
    [XmlRoot]
    public abstract class DataId : RecursiveBindableBase, IDataId
    {
        private ushort id;

        [XmlElement("Id", Form = XmlSchemaForm.Unqualified)]
        public ushort Id { get { return id; } set { SetProperty(ref id, value); } }

        /// <summary>
        /// Each subclass calls visitor.Visit(this), so the visitor's overload for that subclass
        /// runs.
        /// </summary>
        public abstract T Accept<T>(IDataIdVisitor<T> visitor);

        public abstract object Clone();

        public DataId() : base() { }
        protected DataId(DataId obj)
        {
            Id = obj.Id;
        }
    }
}
