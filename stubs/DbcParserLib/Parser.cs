// Stand-in for the DbcParserLib package (not served by NuGet here): reads BO_, SG_, integer BO_
// attributes (BA_DEF_, BA_DEF_DEF_, BA_) and SIG_VALTYPE_ from DBC text; other statements are skipped.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using DbcParserLib.Model;

namespace DbcParserLib
{
    public static class Parser
    {
        private const uint ExtendedFlag = 0x80000000u;

        /// <summary>Vector tools keep signals that belong to no message under this pseudo message.</summary>
        private const string IndependentSignalsMessage = "VECTOR__INDEPENDENT_SIG_MSG";

        private static readonly Regex MessageLine = new Regex(
            @"^BO_\s+(\d+)\s+(\w+)\s*:\s*(\d+)");

        /// <summary>
        /// The pattern stops after the factor and offset, so the minimum, maximum, unit and
        /// receivers of an SG_ line are dropped in this stub, while the real DbcParserLib reads
        /// them into the Signal.
        /// </summary>
        private static readonly Regex SignalLine = new Regex(
            @"^SG_\s+(\w+)\s*(M|m\d+M?)?\s*:\s*(\d+)\s*\|\s*(\d+)\s*@\s*([01])\s*([+-])\s*\(\s*([^,\s]+)\s*,\s*([^)\s]+)\s*\)");

        private static readonly Regex AttributeDefinitionLine = new Regex(
            @"^BA_DEF_\s+(?:(BU_|BO_|SG_|EV_)\s+)?""(\w+)""\s+(\w+)");

        private static readonly Regex AttributeDefaultLine = new Regex(
            @"^BA_DEF_DEF_\s+""(\w+)""\s+([^;]+);");

        private static readonly Regex MessageAttributeLine = new Regex(
            @"^BA_\s+""(\w+)""\s+BO_\s+(\d+)\s+([^;]+);");

        private static readonly Regex ValueTypeLine = new Regex(
            @"^SIG_VALTYPE_\s+(\d+)\s+(\w+)\s*:?\s*(\d)\s*;");

        public static Dbc ParseFromPath(string path)
        {
            return Parse(File.ReadAllLines(path));
        }

        private static Dbc Parse(IEnumerable<string> lines)
        {
            var messages = new List<Message>();
            var messagesByRawId = new Dictionary<uint, Message>();
            var integerAttributes = new Dictionary<string, int?>();   // BO_ attributes of type INT or HEX, with their default
            var otherAttributes = new HashSet<string>();                // attributes of any other type or scope
            var attributeValues = new List<KeyValuePair<uint, KeyValuePair<string, string>>>();
            Message current = null;
            bool insideString = false;

            foreach (string rawLine in lines)
            {
                // A quoted string (CM_, for example) may run over several lines; lines inside it are not statements.
                bool startedInsideString = insideString;
                if (CountQuotes(rawLine) % 2 == 1)
                {
                    insideString = !insideString;
                }
                if (startedInsideString)
                {
                    continue;
                }

                string line = rawLine.Trim();
                Match match;
                if ((match = MessageLine.Match(line)).Success)
                {
                    uint rawId = uint.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                    // The DLC captured in group 3 and the transmitter are not kept in this stub,
                    // whereas the real DbcParserLib Message carries both.
                    current = new Message
                    {
                        ID = rawId & ~ExtendedFlag,
                        Name = match.Groups[2].Value,
                        IsExtID = (rawId & ExtendedFlag) != 0,
                    };
                    messagesByRawId[rawId] = current;
                    if (current.Name != IndependentSignalsMessage)
                    {
                        messages.Add(current);
                    }
                }
                else if ((match = SignalLine.Match(line)).Success)
                {
                    // SG_ lines belong to the BO_ line above them.
                    current?.Signals.Add(new Signal
                    {
                        Name = match.Groups[1].Value,
                        Multiplexing = match.Groups[2].Value,
                        StartBit = ushort.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture),
                        Length = ushort.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture),
                        ByteOrder = match.Groups[5].Value == "0" ? (byte)0 : (byte)1,
                        ValueType = match.Groups[6].Value == "-" ? DbcValueType.Signed : DbcValueType.Unsigned,
                        Factor = ParseDouble(match.Groups[7].Value),
                        Offset = ParseDouble(match.Groups[8].Value),
                    });
                }
                else
                {
                    ParseOtherStatement(line, integerAttributes, otherAttributes, attributeValues, messagesByRawId);
                }
            }

            ApplyAttributes(messagesByRawId, integerAttributes, otherAttributes, attributeValues);
            return new Dbc(messages);
        }

        private static void ParseOtherStatement(string line, Dictionary<string, int?> integerAttributes,
            HashSet<string> otherAttributes, List<KeyValuePair<uint, KeyValuePair<string, string>>> attributeValues,
            Dictionary<uint, Message> messagesByRawId)
        {
            Match match;
            if ((match = AttributeDefinitionLine.Match(line)).Success)
            {
                string type = match.Groups[3].Value;
                // HEX attributes end up as integers in IntegerCustomProperty in this stub, while
                // the real DbcParserLib keeps them apart, in HexCustomProperty.
                if (match.Groups[1].Value == "BO_" && (type == "INT" || type == "HEX"))
                {
                    integerAttributes[match.Groups[2].Value] = null;
                }
                else
                {
                    // Attributes of other types are recorded here only so that their BA_ values
                    // get dropped, while the real DbcParserLib also gives float, string and enum
                    // attributes through CustomProperties.
                    otherAttributes.Add(match.Groups[2].Value);
                }
            }
            else if ((match = AttributeDefaultLine.Match(line)).Success)
            {
                string name = match.Groups[1].Value;
                if (integerAttributes.ContainsKey(name) && TryParseInteger(match.Groups[2].Value, out int value))
                {
                    integerAttributes[name] = value;
                }
            }
            else if ((match = MessageAttributeLine.Match(line)).Success)
            {
                uint rawId = uint.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
                attributeValues.Add(new KeyValuePair<uint, KeyValuePair<string, string>>(
                    rawId, new KeyValuePair<string, string>(match.Groups[1].Value, match.Groups[3].Value)));
            }
            else if ((match = ValueTypeLine.Match(line)).Success)
            {
                uint rawId = uint.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                if (!messagesByRawId.TryGetValue(rawId, out Message message))
                {
                    return;
                }
                Signal signal = message.Signals.Find(s => s.Name == match.Groups[2].Value);
                if (signal == null)
                {
                    return;
                }
                switch (match.Groups[3].Value)
                {
                    case "1": signal.ValueType = DbcValueType.IEEEFloat; break;
                    case "2": signal.ValueType = DbcValueType.IEEEDouble; break;
                }
            }
        }

        private static void ApplyAttributes(Dictionary<uint, Message> messagesByRawId, Dictionary<string, int?> integerAttributes,
            HashSet<string> otherAttributes, List<KeyValuePair<uint, KeyValuePair<string, string>>> attributeValues)
        {
            foreach (Message message in messagesByRawId.Values)
            {
                foreach (KeyValuePair<string, int?> attribute in integerAttributes)
                {
                    if (attribute.Value.HasValue)
                    {
                        message.CustomProperties[attribute.Key] = new CustomProperty(attribute.Value.Value);
                    }
                }
            }
            foreach (KeyValuePair<uint, KeyValuePair<string, string>> entry in attributeValues)
            {
                string name = entry.Value.Key;
                if (!otherAttributes.Contains(name)
                    && messagesByRawId.TryGetValue(entry.Key, out Message message)
                    && TryParseInteger(entry.Value.Value, out int value))
                {
                    message.CustomProperties[name] = new CustomProperty(value);
                }
            }
        }

        private static int CountQuotes(string line)
        {
            int count = 0;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '\\')
                {
                    i++;   // an escaped character, \" included
                }
                else if (line[i] == '"')
                {
                    count++;
                }
            }
            return count;
        }

        private static bool TryParseInteger(string text, out int value)
        {
            return int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        private static double ParseDouble(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
