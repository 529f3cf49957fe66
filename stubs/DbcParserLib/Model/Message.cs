// Stand-in for the DbcParserLib package (not served by NuGet here): one BO_ message and its signals.
using System.Collections.Generic;

namespace DbcParserLib.Model
{
    public class Message
    {
        /// <summary>The CAN identifier without the extended-frame flag (bit 31) of the DBC id.</summary>
        public uint ID { get; internal set; }

        public string Name { get; internal set; }

        /// <summary>True when the DBC id had bit 31 set.</summary>
        public bool IsExtID { get; internal set; }

        public List<Signal> Signals { get; } = new List<Signal>();

        /// <summary>Integer message attributes (BA_ ... BO_), with the BA_DEF_DEF_ defaults filled in.</summary>
        public IDictionary<string, CustomProperty> CustomProperties { get; } = new Dictionary<string, CustomProperty>();
    }
}
