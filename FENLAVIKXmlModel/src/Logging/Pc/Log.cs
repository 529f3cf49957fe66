/*
 * Lists metadata for recorded log files: each Log entry gives its file name, product, model, DEF
 * and FW versions, and start and end times, and LoggingInfo wraps them in a Logs array for
 * XmlSerializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Logging.Pc
{
	[XmlRoot]
	public class LoggingInfo
	{
		[XmlArray("Logs")]
		[XmlArrayItem("Log", typeof(Log))]
		public List<Log> Logs
		{ get; set; }

		/// <summary>
		/// Logs is left null here until a caller or the deserializer assigns it.
		/// </summary>
		public LoggingInfo()
		{ }
	}

	[XmlRoot]
	public class Log
	{
		[XmlElement("FileName")]
		public string FileName
		{ get; set; }

		[XmlElement("Product")]
		public string Product
		{ get; set; }

		[XmlElement("Model")]
		public string Model
		{ get; set; }

		[XmlElement("DEFVersion")]
		public string DEFVersion
		{ get; set; }

		[XmlElement("FWVersion")]
		public string FWVersion
		{ get; set; }

		[XmlElement("StartTime")]
		public System.DateTime StartTime
		{ get; set; }

		[XmlElement("EndTime")]
		public System.DateTime EndTime
		{ get; set; }
	}
}
