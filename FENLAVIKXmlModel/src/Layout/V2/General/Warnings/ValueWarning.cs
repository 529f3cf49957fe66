/*
 * A bindable value warning for one ushort id, with a nullable minimum and maximum. The read-only
 * MinWarningSpecified and MaxWarningSpecified properties follow the XmlSerializer Specified
 * pattern. Because of them, a null limit leaves its element out of the written XML instead of
 * writing an empty one. Clone goes through the copy constructor, which reuses the three-value
 * constructor.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Util.ComponentModel;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V2.General.Warnings
{
    [Serializable]
    [XmlRoot("ValueWarning")]
    public class ValueWarning : BindableBase, IValueWarning
    {
        private ushort id;
        private float? minWarning;
        private float? maxWarning;

        [XmlElement("Id", Form = XmlSchemaForm.Unqualified)]
        public ushort Id { get { return id; } set { SetProperty(ref id, value); } }

        [XmlElement("MinWarning", Form = XmlSchemaForm.Unqualified)]
        public float? MinWarning { get { return minWarning; } set { SetProperty(ref minWarning, value); } }
        /// <summary>
        /// XmlSerializer writes MinWarning only when this property returns true.
        /// </summary>
        public bool MinWarningSpecified { get { return MinWarning != null; } }

        [XmlElement("MaxWarning", Form = XmlSchemaForm.Unqualified)]
        public float? MaxWarning { get { return maxWarning; } set { SetProperty(ref maxWarning, value); } }
        public bool MaxWarningSpecified { get { return MaxWarning != null; } }

        public ValueWarning() { }
        /// <summary>
        /// Null limits are skipped, so the fields keep their null defaults and SetProperty is never
        /// called for them.
        /// </summary>
        public ValueWarning(ushort id, float? minWarning, float? maxWarning)
        {
            Id = id;
            if (minWarning != null) MinWarning = minWarning.Value;
            if (maxWarning != null) MaxWarning = maxWarning.Value;
        }
        /// <summary>
        /// The copy uses the same path as the public constructor, so null limits stay null.
        /// </summary>
        protected ValueWarning(ValueWarning obj) : this(obj.Id, obj.MinWarning, obj.MaxWarning) { }

        public object Clone() { return new ValueWarning(this); }
    }
}
