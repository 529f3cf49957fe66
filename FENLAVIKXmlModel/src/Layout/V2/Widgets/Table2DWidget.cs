/*
 * A widget that shows one Table data source and adds two flags, Follow and View3D. All three
 * values are bindable and written as unqualified elements. Type is fixed to Table2D. Cloning makes
 * a deep copy of the Table through its own Clone method, so a cloned widget never shares its table
 * with the original.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V2.Widgets
{
    [Serializable]
    [XmlRoot]
    public class Table2DWidget : Widget
    {
        private Table table;
        private bool follow;
        private bool view3D;

        [XmlIgnore]
        public override WidgetType Type { get { return WidgetType.Table2D; } }

        [XmlElement("Table", Form = XmlSchemaForm.Unqualified)]
        public Table Table { get { return table; } set { SetProperty(ref table, value); } }

        [XmlElement("Follow", Form = XmlSchemaForm.Unqualified)]
        public bool Follow { get { return follow; } set { SetProperty(ref follow, value); } }

        [XmlElement("View3D", Form = XmlSchemaForm.Unqualified)]
        public bool View3D { get { return view3D; } set { SetProperty(ref view3D, value); } }

        public override T Accept<T>(IWidgetVisitor<T> visitor) { return visitor.Visit(this); }
        public Table2DWidget() : base() { }
        protected Table2DWidget(Table2DWidget obj) : base(obj)
        {
            // Clone is called on obj.Table directly, so cloning a widget whose Table is null
            // throws a NullReferenceException.
            Table = (Table)obj.Table.Clone();
            Follow = obj.Follow;
            View3D = obj.View3D;
        }

        public override object Clone()
        {
            return new Table2DWidget(this);
        }
    }
}
