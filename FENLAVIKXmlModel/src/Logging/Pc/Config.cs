/*
 * Describes a PC logging configuration for XmlSerializer: product and model names, a version, an
 * output folder, a delimiter, a frequency and a list of channels, each identified only by a
 * numeric Id written as an attribute.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Logging.Pc
{
	[XmlRoot("Channel")]
	public class Channel
	{
		/// <summary>
		/// Id is an unsigned 16-bit value, so the XML attribute must hold a number from 0 to 65535.
		/// </summary>
		[XmlAttribute("Id")]
		public ushort Id
		{ get; set; }
	}

	[XmlRoot("Config")]
	public class Config
	{
		#region Properties
		/// <summary>
		/// Keeps whitespace in the elements, so a Tab delimiter is read back as a tab.
		/// </summary>
		[XmlAttribute("space", Namespace = "http://www.w3.org/XML/1998/namespace")]
		public string Space { get; set; } = "preserve";
		[XmlElement("ProductName")]
		public string ProductName {get; set;}
		[XmlElement("ModelName")]
		public string ModelName {get; set;}
		[XmlElement("Version")]
		public string Version { get; set; }
		[XmlElement("Folder")]
		public string Folder { get; set; }
		[XmlElement("Delimiter")]
		public string Delimiter {get; set;}
		[XmlElement("Frequency")]
		public int Frequency {get; set;}
		/// <summary>
		/// Channels has no initializer, so it is null on a new Config until set or read from XML.
		/// </summary>
		[XmlArray("Channels")]
		[XmlArrayItem("Channel", typeof(Channel))]
		public List<Channel> Channels { get; set; }
		#endregion
	}
}
