/*
 * Converts objects to and from XML with XmlSerializer. Objects can go to an XElement, to an
 * indented string without a declaration, or to a file, and can be read back from a stream, a
 * string or a file. Serializing passes a namespace list holding one empty prefix and namespace, so
 * the xsi and xsd declarations are not emitted on the root.
 */
using System.Xml;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace FENLAVIK.Util.Xml
{
    /// <summary>
    /// XML parser class
    /// </summary>
    public class XmlHelper
    {
        /// <summary>
        /// Null gives null. The serializer is built for the runtime type, so a derived object
        /// passed as its base type is written with its own members.
        /// </summary>
        public static XElement ToXElement<T>(T obj)
        {
            if (obj == null)
                return null;

            var xmlnsEmpty = new XmlSerializerNamespaces();
            xmlnsEmpty.Add("", "");
    
            using (var memoryStream = new MemoryStream())
            {
                using (TextWriter streamWriter = new StreamWriter(memoryStream))
                {
                    var xmlSerializer = new XmlSerializer(obj.GetType());
                    xmlSerializer.Serialize(streamWriter, obj, xmlnsEmpty);
                    // The serializer writes into memory through the StreamWriter, and those bytes
                    // are decoded as UTF-8 and parsed back into an element.
                    return XElement.Parse(Encoding.UTF8.GetString(memoryStream.ToArray()));
                }
            }
        }

        /// <summary>
        /// Creates xml-formatted string representing the object
        /// </summary>        
        public static string CreateXML<T>(T obj)
        {   
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.OmitXmlDeclaration = true;
            
            var xmlnsEmpty = new XmlSerializerNamespaces();
            xmlnsEmpty.Add("", "");

            // Built for the declared type T, unlike ToXElement, so a derived object passed as its
            // base type needs its type made known to the serializer, e.g. through XmlInclude.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringWriter textWriter = new StringWriter())
            {
                XmlWriter writer = XmlWriter.Create(textWriter, settings);
                serializer.Serialize(writer, obj, xmlnsEmpty);
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Creates xml-formatted file representing the object
        /// </summary>        
        public static void CreateXML<T>(T obj, string xmlFilePath)
        {
            // Replaces any existing file at the path with the string form.
            File.WriteAllText(xmlFilePath, CreateXML<T>(obj));
        }
        
        /// <summary>
        /// Create object from xml-formatted stream        
        /// </summary>
        public static T CreateObject<T>(Stream XMLStream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            return (T)serializer.Deserialize(XMLStream);
        }

        public static T CreateObject<T>(string XMLString)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            // The text goes through a StringReader, so an encoding named in the XML declaration
            // does not change how it is read.
            return (T)serializer.Deserialize(new StringReader(XMLString));
        }

        /// <summary>
        /// Read xml-formatted string from file and deserializes it in object
        /// </summary>
        public static T CreateObjectFromFile<T>(string xmlSourcePath)
        {
            // Reads the whole file into memory as text, then parses it with the string overload.
            return CreateObject<T>(File.ReadAllText(xmlSourcePath));
        }

        public static T CreateObjectFromStream<T>(Stream xmlSourceStream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(xmlSourceStream);
        }
        
    }

}
