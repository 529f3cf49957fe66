/*
 * One V1 data channel: a ushort data id and a decimal place count, both written as unqualified
 * elements. MultiDroWidget builds its first entry by parsing the string fields of a plain widget.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Layout.V1
{
    [Serializable]
    [XmlRoot("DataChannel")]
    public class DataChannel
    {
        [XmlElement("DataId", Form = XmlSchemaForm.Unqualified)]
        public ushort DataId { get; set; }

        [XmlElement("DecimalPlaces", Form = XmlSchemaForm.Unqualified)]
        public int DecimalPlaces { get; set; }
    }
}
