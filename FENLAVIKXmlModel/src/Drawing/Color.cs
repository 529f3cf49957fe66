/*
 * A bindable RGBA colour. Each channel is an int field written through SetProperty from
 * RecursiveBindableBase and serialized as an unqualified XML attribute. No range is enforced on
 * the values. Clone builds a new instance through the protected copy constructor.
 */
using FENLAVIK.Util.ComponentModel;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Drawing
{
    [Serializable]
    [XmlRoot]
    public class Color : RecursiveBindableBase, ICloneable
    {
        private int r;
        private int g;
        private int b;
        private int a;

        [XmlAttribute("R", Form = XmlSchemaForm.Unqualified)]
        public int R { get { return r; } set { SetProperty(ref r, value); } }

        [XmlAttribute("G", Form = XmlSchemaForm.Unqualified)]
        public int G { get { return g; } set { SetProperty(ref g, value); } }

        [XmlAttribute("B", Form = XmlSchemaForm.Unqualified)]
        public int B { get { return b; } set { SetProperty(ref b, value); } }

        [XmlAttribute("A", Form = XmlSchemaForm.Unqualified)]
        public int A { get { return a; } set { SetProperty(ref a, value); } }

        public Color() : base() { }
        /// <summary>
        /// The channels are copied through the property setters, so the copy goes through
        /// SetProperty like any other assignment.
        /// </summary>
        protected Color(Color obj)
        {
            A = obj.A;
            R = obj.R;
            G = obj.G;
            B = obj.B;
        }

        public object Clone() { return new Color(this); }
    }
}
