using System.Collections.Generic;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Models.Data.Driver;

namespace FENLAVIK.Models.Data.CustomCan
{
    /// <summary>
    /// CAN IDs used by the OEM streams that can be selected on the CAN
    /// settings module, per stream option, split into the ids the stream
    /// receives and the ids it transmits.
    /// </summary>
    public static class OemStreamReservedIds
    {
        /// <summary>
        /// These strings must match the parameter names in the CAN settings module exactly, or the
        /// selection reads as None.
        /// </summary>
        public const string PrimaryParamName = "Pri. Stream Selection";
        public const string SecondaryParamName = "Sec. Stream Selection";

        struct StreamIds
        {
            public uint[] Rx;
            public uint[] Tx;
        }

        /// <summary>
        /// Keyed by stream option value; option 0 (None) is deliberately absent. The same id may
        /// appear under several options, e.g. 513 under 3 and 4.
        /// </summary>
        static readonly Dictionary<int, StreamIds> Streams = new Dictionary<int, StreamIds>
        {
            { 1, new StreamIds { Rx = new uint[] { 1792 },       Tx = new uint[] { 250, 1914, 99, 442, 257, 1178 } } },
            { 2, new StreamIds { Rx = new uint[] { 832 },        Tx = new uint[] { 768, 769, 770, 771, 772, 773, 774, 775, 776 } } },
            { 3, new StreamIds { Rx = new uint[] { 1200 },       Tx = new uint[] { 64, 512, 513, 533, 561, 576, 1056, 1260, 1264, 1265, 1279 } } },
            { 4, new StreamIds { Rx = new uint[0],               Tx = new uint[] { 513 } } },
            { 5, new StreamIds { Rx = new uint[0],               Tx = new uint[] { 790, 809, 1349 } } }
        };

        /// <summary>
        /// Reserved ids for a parsed CAN settings module, from both the primary
        /// and the secondary stream selection. Each id records whether the
        /// stream receives or transmits it.
        /// </summary>
        public static List<ReservedCanId> GetForCanSettings(DriverModel canSettings)
        {
            List<ReservedCanId> result = new List<ReservedCanId>();
            if (canSettings == null)
                return result;

            // Primary and secondary ids are kept as separate entries even when the numbers match,
            // because the secondary flag differs.
            Append(result, GetStreamSelection(canSettings, PrimaryParamName), false);
            Append(result, GetStreamSelection(canSettings, SecondaryParamName), true);
            return result;
        }

        static int GetStreamSelection(DriverModel canSettings, string paramName)
        {
            for (int i = 0; i < canSettings.ConfigParams.Length; i++)
            {
                DriverModelParam param = canSettings.ConfigParams[i];
                if (param != null && param.Name == paramName)
                    return (int)param.Value;
            }
            // Returns 0 when the parameter is missing; 0 has no table entry, so nothing is
            // reserved.
            return 0; // unknown module layout: treat as None - check nothing extra
        }

        static void Append(List<ReservedCanId> result, int streamOption, bool secondary)
        {
            StreamIds ids;
            if (!Streams.TryGetValue(streamOption, out ids))
                return; // 0 None, or an option this stream table does not know about
            foreach (uint id in ids.Rx)
                AddOrMerge(result, id, secondary, true, false);
            foreach (uint id in ids.Tx)
                AddOrMerge(result, id, secondary, false, true);
        }

        /// <summary>
        /// An id stays one entry per stream. If a stream both receives and transmits it, both flags
        /// end up set. Writing the copy back keeps the change even if ReservedCanId is a value
        /// type.
        /// </summary>
        static void AddOrMerge(List<ReservedCanId> result, uint id, bool secondary, bool rx, bool tx)
        {
            for (int i = 0; i < result.Count; i++)
            {
                if (result[i].MessageId == id && result[i].SecondaryStream == secondary)
                {
                    ReservedCanId existing = result[i];
                    existing.StreamReceives |= rx;
                    existing.StreamTransmits |= tx;
                    result[i] = existing;
                    return;
                }
            }
            result.Add(new ReservedCanId { MessageId = id, StreamReceives = rx, StreamTransmits = tx, SecondaryStream = secondary });
        }
    }
}
