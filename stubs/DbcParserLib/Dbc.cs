// Stand-in for the DbcParserLib package (not served by NuGet here): the parsed content of one DBC file.
using System.Collections.Generic;
using DbcParserLib.Model;

namespace DbcParserLib
{
    /// <summary>The messages of one DBC file, in file order.</summary>
    public class Dbc
    {
        internal Dbc(IEnumerable<Message> messages)
        {
            Messages = messages;
        }

        public IEnumerable<Message> Messages { get; }
    }
}
