/*
 * A data source that also carries display settings. These are a decimal place count, a Color,
 * optional warning limits and an optional minimum and maximum. Each nullable value has a matching
 * Specified property, so XmlSerializer leaves a null value out of the written XML. Clone copies
 * each value through the protected copy constructor, which first runs DataId's constructor to copy
 * Id.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Drawing;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel
{
    [Serializable]
    [XmlRoot]
    public class DataLink : DataId
    {
        private int decimalPlaces;
        private Color color;
        private float? minWarning;
        private float? maxWarning;
        private float? minimum;
        private float? maximum;

        [XmlElement("DecimalPlaces", Form = XmlSchemaForm.Unqualified)]
        public int DecimalPlaces { get { return decimalPlaces; } set { SetProperty(ref decimalPlaces, value); } }

        [XmlElement("Color", Form = XmlSchemaForm.Unqualified)]
        public Color Color { get { return color; } set { SetProperty(ref color, value); } }

        [XmlElement("MinWarning", Form = XmlSchemaForm.Unqualified)]
        public float? MinWarning { get { return minWarning; } set { SetProperty(ref minWarning, value); } }
        /// <summary>
        /// The same XmlSerializer Specified pattern applies to every nullable value here: its
        /// element is written only when the value is non-null.
        /// </summary>
        public bool MinWarningSpecified { get { return MinWarning != null; } }

        [XmlElement("MaxWarning", Form = XmlSchemaForm.Unqualified)]
        public float? MaxWarning { get { return maxWarning; } set { SetProperty(ref maxWarning, value); } }
        public bool MaxWarningSpecified { get { return MaxWarning != null; } }

        [XmlElement("Minimum", Form = XmlSchemaForm.Unqualified)]
        public float? Minimum { get { return minimum; } set { SetProperty(ref minimum, value); } }
        /// <summary>
        /// This one reads the field rather than the property, but both return the same value.
        /// </summary>
        public bool MinimumSpecified { get { return minimum != null; } }

        [XmlElement("Maximum", Form = XmlSchemaForm.Unqualified)]
        public float? Maximum { get { return maximum; } set { SetProperty(ref maximum, value); } }
        public bool MaximumSpecified { get { return Maximum != null; } }

        public override T Accept<T>(IDataIdVisitor<T> visitor) { return visitor.Visit(this); }
        public DataLink() : base() { }
        protected DataLink(DataLink obj) : base(obj)
        {
            DecimalPlaces = obj.DecimalPlaces;
            // Color is assigned, not cloned, so the copy and its source share one Color instance,
            // and a change made through either shows in both.
            Color = obj.Color;
            MinWarning = obj.MinWarning;
            MaxWarning = obj.MaxWarning;
            Minimum = obj.Minimum;
            Maximum = obj.Maximum;
        }

        public override object Clone()
        {
            return new DataLink(this);
        }
    }
}
