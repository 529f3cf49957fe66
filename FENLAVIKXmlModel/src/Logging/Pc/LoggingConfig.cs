/*
 * Groups one default Config and a list of custom Config entries under a LoggingConfig root; both
 * are null until set or read from XML.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Logging.Pc
{
    [XmlRoot("LoggingConfig")]
    public class LoggingConfig
    {
        #region Properties
        [XmlElement("DefaultConfig")]
        public Config DefaultConfig { get; set; }
        [XmlArray("CustomConfigs")]
        [XmlArrayItem("Config", typeof(Config))]
        public List<Config> CustomConfigs { get; set; }
        #endregion
    }
}
