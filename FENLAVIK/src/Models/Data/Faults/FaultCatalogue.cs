/*
 * Holds a fixed table of numeric fault codes with their name, kind and severity, built once when
 * FaultCatalogue is first used. Build appends entries in order, so each entry's Index equals its
 * array position. Index then keys the same objects by Code for Lookup and IsKnown. A code absent
 * from the table is not an error: Lookup returns a new FaultCode.Unknown entry instead, while
 * ByIndex returns null outside the array.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.Models.Data.Faults
{
    // The fault code table. A code not present in this table shows as unknown with its numeric code.

    public class FaultCode
    {
        /// <summary>
        /// Entries created through this public constructor are always marked known. Only the
        /// Unknown factories reach the private constructor with known set to false.
        /// </summary>
        public FaultCode(int index, ushort code, string name, FaultKind kind, FaultSeverity severity)
            : this(index, code, name, kind, severity, true)
        {
        }

        private FaultCode(int index, ushort code, string name, FaultKind kind, FaultSeverity severity, bool known)
        {
            Index = index;
            Code = code;
            Name = name;
            Kind = kind;
            Severity = severity;
            IsKnown = known;
        }

        /// <summary>Position in the catalogue.</summary>
        public int Index { get; private set; }
        public ushort Code { get; private set; }
        public string Name { get; private set; }
        public FaultKind Kind { get; private set; }
        public FaultSeverity Severity { get; private set; }
        public bool IsKnown { get; private set; }

        /// <summary>
        /// An entry for a code missing from the table gets Index -1, kind Fault and a name built
        /// from the number, so code 999 shows as "Code 999". This overload fixes the severity at
        /// Warning.
        /// </summary>
        public static FaultCode Unknown(ushort code)
        {
            return new FaultCode( -1, code, "Code " + code, FaultKind.Fault, FaultSeverity.Warning, false );
        }

        /// <summary>
        /// Builds the same entry as the overload above, but keeps a severity supplied by the
        /// caller, such as one reported alongside the code.
        /// </summary>
        public static FaultCode Unknown(ushort code, FaultSeverity severity)
        {
            return new FaultCode( -1, code, "Code " + code, FaultKind.Fault, severity, false );
        }

        public override string ToString()
        {
            // Joins the number and the name, giving "101 Crank sync lost", or "999 Code 999" for
            // an unknown code.
            return Code + " " + Name;
        }
    }

    public static class FaultCatalogue
    {
        public const ushort VERSION = 1;

        public static ushort Version { get { return VERSION; } }
        public static IReadOnlyList<FaultCode> Codes { get { return codes; } }
        public static int Count { get { return codes.Length; } }

        /// <summary>
        /// A code missing from the table yields a new Unknown entry on each call, so callers never
        /// get null. Use IsKnown to tell the two cases apart.
        /// </summary>
        public static FaultCode Lookup(ushort code)
        {
            FaultCode entry;
            return byCode.TryGetValue( code, out entry ) ? entry : FaultCode.Unknown( code );
        }

        public static bool IsKnown(ushort code)
        {
            return byCode.ContainsKey( code );
        }

        public static FaultCode ByIndex(int index)
        {
            // An index out of range returns null rather than throwing, and that includes the -1
            // carried by unknown entries.
            return index >= 0 && index < codes.Length ? codes[index] : null;
        }

        /// <summary>
        /// Keys each entry by Code. If a code were repeated, the later entry would overwrite the
        /// earlier one in the map without an error, while both would stay in the array.
        /// </summary>
        private static Dictionary<ushort, FaultCode> Index(FaultCode[] list)
        {
            Dictionary<ushort, FaultCode> map = new Dictionary<ushort, FaultCode>( list.Length );
            foreach (FaultCode entry in list)
            {
                map[entry.Code] = entry;
            }
            return map;
        }

        private static FaultCode[] Build()
        {
            List<FaultCode> list = new List<FaultCode>( 67 );
            // Each entry takes the current list length as its Index, so indexes run from 0 to 66
            // in the order of the add calls below. Reordering the calls changes every later index.
            Action<ushort, string, FaultKind, FaultSeverity> add = ( c, n, k, s ) => list.Add( new FaultCode( list.Count, c, n, k, s ) );

            // Sync
            add( 101, "Crank sync lost", FaultKind.Fault, FaultSeverity.Critical );
            add( 102, "Cam sync lost", FaultKind.Fault, FaultSeverity.Warning );

            // Analogue inputs
            for (int ch = 1; ch <= 15; ch++)
            {
                // Channels 1 to 15 map to codes 201 to 215 (channel 3 stuck low is 203) and take
                // indexes 2 to 16. The stuck high loop below uses codes 231 to 245 and indexes 17
                // to 31.
                add( (ushort)(200 + ch), "Analog C" + ch + " stuck low", FaultKind.Fault, FaultSeverity.Critical );
            }
            for (int ch = 1; ch <= 15; ch++)
            {
                add( (ushort)(230 + ch), "Analog C" + ch + " stuck high", FaultKind.Fault, FaultSeverity.Critical );
            }

            // Drive by wire
            add( 301, "DBW pedal sensor fail", FaultKind.Fault, FaultSeverity.Critical );
            add( 302, "DBW throttle sensor fail", FaultKind.Fault, FaultSeverity.Critical );
            add( 303, "DBW failsafe entered", FaultKind.Fault, FaultSeverity.Fault );

            // Wideband
            add( 401, "Wideband heater short to ground", FaultKind.Fault, FaultSeverity.Critical );
            add( 402, "Wideband heater short to battery", FaultKind.Fault, FaultSeverity.Critical );
            add( 403, "Wideband heater open", FaultKind.Fault, FaultSeverity.Critical );
            add( 404, "Wideband sensor short to ground", FaultKind.Fault, FaultSeverity.Critical );
            add( 405, "Wideband sensor short to battery", FaultKind.Fault, FaultSeverity.Critical );
            add( 406, "Wideband supply low", FaultKind.Fault, FaultSeverity.Warning );

            // EGT
            add( 411, "EGT thermocouple open", FaultKind.Fault, FaultSeverity.Critical );
            add( 412, "EGT comms error", FaultKind.Fault, FaultSeverity.Critical );

            // SD card
            add( 601, "SD card error", FaultKind.Fault, FaultSeverity.Warning );
            add( 602, "SD card not formatted", FaultKind.Fault, FaultSeverity.Info );

            // Reset
            add( 701, "Watchdog reset", FaultKind.Fault, FaultSeverity.Fault );
            add( 702, "Brownout reset", FaultKind.Fault, FaultSeverity.Warning );
            add( 703, "Core lockup reset", FaultKind.Fault, FaultSeverity.Fault );
            add( 704, "Clock loss reset", FaultKind.Fault, FaultSeverity.Fault );

            // Battery
            add( 711, "Battery low (< 7 V)", FaultKind.Fault, FaultSeverity.Warning );

            // Limiters: event level
            add( 801, "EPS oil temperature", FaultKind.Event, FaultSeverity.Warning );
            add( 802, "EPS oil pressure", FaultKind.Event, FaultSeverity.Warning );
            add( 803, "EPS fuel pressure", FaultKind.Event, FaultSeverity.Warning );
            add( 804, "EPS lambda", FaultKind.Event, FaultSeverity.Warning );
            add( 805, "EPS EGT", FaultKind.Event, FaultSeverity.Warning );
            add( 806, "EPS knock", FaultKind.Event, FaultSeverity.Warning );
            add( 807, "EPS overboost", FaultKind.Event, FaultSeverity.Warning );
            add( 901, "Rev limiter", FaultKind.Event, FaultSeverity.Warning );
            add( 902, "Launch control limiter", FaultKind.Event, FaultSeverity.Info );
            add( 903, "Boost cut", FaultKind.Event, FaultSeverity.Warning );
            add( 904, "GPT limiter", FaultKind.Event, FaultSeverity.Info );
            add( 905, "EPS limiter", FaultKind.Event, FaultSeverity.Warning );
            add( 906, "Gear cut", FaultKind.Event, FaultSeverity.Info );
            add( 907, "Traction control cut", FaultKind.Event, FaultSeverity.Info );
            add( 908, "Overboost", FaultKind.Event, FaultSeverity.Warning );

            // Knock
            add( 909, "Knock DSP error", FaultKind.Fault, FaultSeverity.Critical );
            add( 910, "Knock max retard", FaultKind.Event, FaultSeverity.Warning );

            // The add calls above total 67 entries, which matches the initial capacity of the
            // list.
            return list.ToArray();
        }

        /// <summary>
        /// Static initializers run in textual order, so codes is built before Index reads it for
        /// byCode. Swapping these two lines would pass null to Index.
        /// </summary>
        private static readonly FaultCode[] codes = Build();
        private static readonly Dictionary<ushort, FaultCode> byCode = Index( codes );
    }
}
