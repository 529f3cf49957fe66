/*
 * A widget with no settings of its own beyond the geometry it inherits. Type is fixed to
 * TriggerLogger, Accept sends it to the visitor's TriggerLoggerWidget overload, and Clone copies
 * only the four geometry values through the base copy constructor.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Xml.Model.Drawing;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V2.Widgets
{
    [Serializable]
    [XmlRoot]
    public class TriggerLoggerWidget : Widget
    {
        [XmlIgnore]
        public override WidgetType Type { get { return WidgetType.TriggerLogger; } }

        public override T Accept<T>(IWidgetVisitor<T> visitor) { return visitor.Visit(this); }
        public TriggerLoggerWidget() : base() { }
        protected TriggerLoggerWidget(TriggerLoggerWidget obj) : base(obj)
        {
        }

        public override object Clone()
        {
            return new TriggerLoggerWidget(this);
        }
    }
}
