/*
 * Wraps XmlSerializer to turn objects into XML text, an XElement or a file, and to turn XML text
 * or files back into objects. Each serializer maps the empty prefix to the empty namespace, so the
 * output carries no xmlns declarations.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Text;

namespace FENLAVIK.Lib {
    public class XmlHelper {
        /// <summary>
        /// A null object returns null; the serializer is built for the object's runtime type, not
        /// for T.
        /// </summary>
        public static XElement ToXElement<T>(T obj) {
            if (obj == null) {
                return null;
            }

            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            using (var memoryStream = new MemoryStream()) {
                using (TextWriter streamWriter = new StreamWriter(memoryStream)) {
                    var xmlSerializer = new XmlSerializer(obj.GetType());
                    xmlSerializer.Serialize(streamWriter, obj, ns);
                    return XElement.Parse(Encoding.UTF8.GetString(memoryStream.ToArray()));
                }
            }
        }

        /// <summary>
        /// Indented output with no XML declaration, serialized as the declared type T.
        /// </summary>
        public static string CreateXML<T>(T obj) {
            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Indent = true;
            ws.OmitXmlDeclaration = true;
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            XmlSerializer xsSubmit = new XmlSerializer(typeof(T));

            using (StringWriter sww = new StringWriter())
            {
                XmlWriter writer = XmlWriter.Create(sww, ws);
                xsSubmit.Serialize(writer, obj, ns);
                return sww.ToString(); // Your XML               
            }
        }

        /// <summary>
        /// Writes the XML for obj to the path, replacing any file already there.
        /// </summary>
        public static void CreateXML<T>(T obj, string xmlFilePath) {
            File.WriteAllText(xmlFilePath, CreateXML<T>(obj));
        }

        /// <summary>
        /// XmlSerializer throws InvalidOperationException when the text does not match the expected
        /// XML shape.
        /// </summary>
        public static T CreateObject<T>(string XMLString) {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(new StringReader(XMLString));
        }

        public static T CreateObjectFromFile<T>(string xmlSourcePath) {
            return CreateObject<T>(File.ReadAllText(xmlSourcePath));
        }
    }
}
