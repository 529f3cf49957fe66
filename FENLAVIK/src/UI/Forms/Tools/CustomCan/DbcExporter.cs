/*
 * Turns the custom CAN receive and transmit message lists into DBC text, skipping disabled
 * messages and signals. ExportRx and ExportTx each build the message body first and collect
 * per-message extras along the way: float value types for rx, cycle times for tx. Each then writes
 * the shared header, the body and those extras, in that order. Helpers derive DBC IDs and names,
 * turn channel names into signal identifiers unique within one message, and format every value
 * with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using FENLAVIK.Models.Data.CustomCan;

namespace FENLAVIK.UI.Forms.Tools.CustomCan
{
    /// <summary>
    /// Writes readable DBC text for the current (possibly unsaved) grid content. One-way export only.
    /// </summary>
    internal static class DbcExporter
    {
        private const string EcuNode = "ECU";
        private const string UnknownNode = "Vector__XXX";

        /// <summary>
        /// DBC arbitration IDs carry the extended-frame marker in bit 31.
        /// </summary>
        private static uint RawId(uint canId, bool extended)
        {
            // Example: the standard ID 0x123 stays 291, while the same ID marked extended becomes
            // 0x80000123, written as 2147483939.
            return extended ? canId | 0x80000000u : canId;
        }

        public static string ExportRx(IList<CustomCanRxMessage> messages, Func<ushort, string> resolveLinkName)
        {
            var body = new StringBuilder();
            var floatSignals = new List<KeyValuePair<uint, string>>();
            // Rx messages that share an ID and a mux setting become one DBC message. Groups are
            // ordered by ID, and the non-multiplexed group comes before the multiplexed one when
            // an ID has both.
            foreach (var group in messages.Where(m => m.Enabled).GroupBy(m => new { m.CanId, m.MuxEnabled }).OrderBy(g => g.Key.CanId).ThenBy(g => g.Key.MuxEnabled ? 1 : 0))
            {
                var frames = group.OrderBy(m => m.MuxMatch).ToList();
                // The first frame after sorting by MuxMatch supplies the ID, the extended flag and
                // the multiplexor layout for the whole group.
                CustomCanRxMessage first = frames[0];
                uint dbcId = RawId(first.CanId, first.Extended);
                string messageName = MessageName(first.CanId);
                // Names only need to be unique within one BO_ block, so the set is rebuilt per
                // message. Because case is ignored, RPM and rpm come out as RPM and rpm_2.
                var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                body.AppendLine();
                body.AppendLine(Invariant($"BO_ {dbcId} {messageName}: 8 {UnknownNode}"));
                if (first.MuxEnabled)
                {
                    // In DBC, @0 means big-endian and @1 little-endian. The M signal is the
                    // multiplexor, and each frame's signals carry mN with that frame's MuxMatch.
                    string muxOrder = first.BigEndian ? "0" : "1";
                    body.AppendLine(Invariant($" SG_ {Unique(used, "MUX")} M : {first.MuxStartBit}|{first.MuxBitLength}@{muxOrder}+ (1,0) [0|0] \"\" {EcuNode}"));
                }
                foreach (CustomCanRxMessage frame in frames)
                {
                    string muxSelector = frame.MuxEnabled ? Invariant($"m{frame.MuxMatch} ") : string.Empty;
                    string order = frame.BigEndian ? "0" : "1";
                    foreach (CustomCanRxSignal signal in frame.Signals.Where(s => s.Enabled))
                    {
                        string signalName = Unique(used, SignalName(resolveLinkName(signal.DstLinkId), signal.StartBit));
                        string sign = signal.Format == CustomCanSignalFormat.Signed ? "-" : "+";
                        // The layout is start|length@order sign (factor,offset) [min|max] unit
                        // receiver, with min and max left at 0.
                        body.AppendLine(Invariant($" SG_ {signalName} {muxSelector}: {signal.StartBit}|{signal.BitLength}@{order}{sign} ({Num(signal.Mult)},{Num(signal.Offset)}) [0|0] \"\" {EcuNode}"));
                        if (signal.Format == CustomCanSignalFormat.Float32)
                            floatSignals.Add(new KeyValuePair<uint, string>(dbcId, signalName));
                    }
                }
            }

            // Float signals found while building the body are appended after it as SIG_VALTYPE_
            // lines, where 1 marks IEEE single precision.
            var dbc = new StringBuilder();
            AppendHeader(dbc);
            dbc.Append(body);
            foreach (var entry in floatSignals)
            {
                dbc.AppendLine();
                dbc.Append(Invariant($"SIG_VALTYPE_ {entry.Key} {entry.Value} : 1;"));
                dbc.AppendLine();
            }
            return dbc.ToString();
        }

        public static string ExportTx(IList<CustomCanTxMessage> messages, Func<ushort, string> resolveLinkName)
        {
            var body = new StringBuilder();
            var cycleTimes = new List<KeyValuePair<uint, int>>();
            foreach (CustomCanTxMessage message in messages.Where(m => m.Enabled).OrderBy(m => m.CanId))
            {
                uint dbcId = RawId(message.CanId, message.Extended);
                var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                body.AppendLine();
                body.AppendLine(Invariant($"BO_ {dbcId} {MessageName(message.CanId)}: 8 {EcuNode}"));
                foreach (CustomCanTxSignal signal in message.Signals.Where(s => s.Enabled))
                {
                    // A link ID of 0 means no source channel, so the signal is named SIGn after
                    // its start bit.
                    string linkName = signal.SrcLinkId != 0 ? resolveLinkName(signal.SrcLinkId) : null;
                    string name = Unique(used, SignalName(linkName, signal.StartBit));
                    string order = signal.BigEndian ? "0" : "1";
                    string sign = signal.Signed ? "-" : "+";
                    body.AppendLine(Invariant($" SG_ {name} : {signal.StartBit}|{signal.BitLength}@{order}{sign} ({Num(signal.Mult)},{Num(signal.Offset)}) [0|0] \"\" {UnknownNode}"));
                }
                // The cycle time in ms is 1000/FreqHz, rounded, with the rate floored at 1 Hz and
                // the result at 1 ms. For example, 50 Hz gives 20, 3 Hz gives 333 and 0 Hz gives
                // 1000.
                cycleTimes.Add(new KeyValuePair<uint, int>(dbcId, Math.Max(1, (int)Math.Round(1000.0 / Math.Max((int)message.FreqHz, 1)))));
            }

            var dbc = new StringBuilder();
            AppendHeader(dbc);
            dbc.Append(body);
            if (cycleTimes.Count > 0)
            {
                dbc.AppendLine();
                // The attribute is defined with a range of 0..60000 and a default of 100, and only
                // when at least one message was written.
                dbc.AppendLine("BA_DEF_ BO_  \"GenMsgCycleTime\" INT 0 60000;");
                dbc.AppendLine("BA_DEF_DEF_  \"GenMsgCycleTime\" 100;");
                foreach (var entry in cycleTimes)
                    dbc.AppendLine(Invariant($"BA_ \"GenMsgCycleTime\" BO_ {entry.Key} {entry.Value};"));
            }
            return dbc.ToString();
        }

        private static void AppendHeader(StringBuilder dbc)
        {
            dbc.AppendLine("VERSION \"\"");
            dbc.AppendLine();
            dbc.AppendLine("NS_ :");
            dbc.AppendLine();
            dbc.AppendLine("BS_:");
            dbc.AppendLine();
            dbc.AppendLine(Invariant($"BU_: {EcuNode}"));
        }

        private static string MessageName(uint canId)
        {
            // Uses the plain ID, not the one marked for extended frames: 0x7E0 gives MSG_7E0 and
            // 0x5 gives MSG_005.
            return Invariant($"MSG_{canId:X3}");
        }

        private static string SignalName(string linkName, int startBit)
        {
            if (string.IsNullOrWhiteSpace(linkName))
                return Invariant($"SIG{startBit}");
            var sb = new StringBuilder(linkName.Length);
            foreach (char c in linkName)
                sb.Append(char.IsLetterOrDigit(c) && c <= 127 || c == '_' ? c : '_');
            // A leading digit gets an underscore prefix, so "2nd Gear" becomes _2nd_Gear.
            if (char.IsDigit(sb[0]))
                sb.Insert(0, '_');
            return sb.ToString();
        }

        private static string Unique(HashSet<string> used, string name)
        {
            string candidate = name;
            int counter = 2;
            // Add returns false for a taken name, so the suffixes _2, _3 and so on are tried until
            // one is free.
            while (!used.Add(candidate))
                candidate = Invariant($"{name}_{counter++}");
            return candidate;
        }

        private static string Num(float value)
        {
            // R gives the shortest text that parses back to the same float, so 0.1f prints as 0.1
            // with a dot separator.
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private static string Invariant(FormattableString s)
        {
            return FormattableString.Invariant(s);
        }
    }
}
