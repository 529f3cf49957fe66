/*
 * The base of the version 2 widget hierarchy. Widget keeps X, Y, Width and Height as bindable ints
 * written as unqualified elements. Subclasses override Type, which is never serialized, and they
 * implement Accept by passing themselves to the matching visitor overload. Cloning runs through
 * protected copy constructors that chain down to Widget's, which copies the four geometry values.
 */
using FENLAVIK.Util.ComponentModel;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V2
{
    public interface IWidget : ICloneable
    {
        int X { get; set; }
        int Y { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        T Accept<T>(IWidgetVisitor<T> visitor);
    }
}

namespace FENLAVIK.Xml.Model.Layout.V2.Widgets
{
    [Serializable]
    [XmlRoot]
    public abstract class Widget : RecursiveBindableBase, IWidget
    {
        private int x;
        private int y;
        private int width;
        private int height;

        /// <summary>
        /// Each override calls visitor.Visit(this), so the overload is picked from the subclass's
        /// static type and no type checks are needed.
        /// </summary>
        public abstract T Accept<T>(IWidgetVisitor<T> visitor);

        /// <summary>
        /// Widget reports Unknown unless a subclass overrides this. The value is computed, not
        /// stored, so it never appears in the XML.
        /// </summary>
        [XmlIgnore]
        public virtual WidgetType Type { get { return WidgetType.Unknown; } }

        [XmlElement("X", Form = XmlSchemaForm.Unqualified)]
        public int X { get { return x; } set { SetProperty(ref x, value); } }

        [XmlElement("Y", Form = XmlSchemaForm.Unqualified)]
        public int Y { get { return y; } set { SetProperty(ref y, value); } }

        [XmlElement("Width", Form = XmlSchemaForm.Unqualified)]
        public int Width { get { return width; } set { SetProperty(ref width, value); } }

        [XmlElement("Height", Form = XmlSchemaForm.Unqualified)]
        public int Height { get { return height; } set { SetProperty(ref height, value); } }

        /// <summary>
        /// Each subclass returns a new instance of its own class through its protected copy
        /// constructor.
        /// </summary>
        public abstract object Clone();

        public Widget() : base() { }
        protected Widget(Widget obj)
        {
            X = obj.X;
            Y = obj.Y;
            Width = obj.Width;
            Height = obj.Height;
        }
    }

    /// <summary>
    /// Table and Table2D are separate values; Table2DWidget reports Table2D.
    /// </summary>
    public enum WidgetType { Driver, Gauge, Histogram, DigitalReadout, Table, Table2D, TriggerLogger, Unknown }
}
