using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Models.Data;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Enumerations;

namespace FENLAVIK.Comms.Messages.Reporting
{
    /// <summary>
    /// Entity contains ecu internal id of data rt, and the value reported
    /// by the ecu
    /// </summary>
    public struct ReportEntity
    {
        public UInt16 Id { get; private set; }
        public float Value { get; private set; }

        public ReportEntity(UInt16 id, float value)
        {
            this.Id = id;
            this.Value = value;
        }
    }

    /// <summary>
    /// Sends a list of Id/values to call on its Action when invokatioon
    /// is requested
    /// </summary>
    public class SendReportResponse : MessageResponse
    {
        /// <summary>
        /// Parsed report contents
        /// </summary>
        public List<ReportEntity> reportedEntities
        {
            get;
            private set;
        } = new List<ReportEntity>();

        /// <summary>
        /// A version other than V1 or V2 leaves reportedEntities empty. reportedDataLinks is used
        /// only for V2.
        /// </summary>
        public SendReportResponse(
            byte[] payload,
            ReportingVersion version,
            Dictionary<UInt16, Tuple<ReportingType, int>> reportedDataLinks) : base(
                MessageType.RSP,
                MessageClass.Reporting,
                ReportingCommand.SendReport,
                payload)
        {
            if (version == ReportingVersion.V1)
            {
                ParseEntitiesV1(payload);
            }
            else if (version == ReportingVersion.V2)
            {
                ParseEntitiesV2(payload, reportedDataLinks);
            }
        }

        /// <summary>
        /// ID Value
        /// without any size tag
        /// </summary>
        /// <param name="payload"></param>
        private void ParseEntitiesV1(byte[] payload)
        {
            // V1 layout is status, a 2-byte count at 1, then fixed 6-byte entries (2-byte id,
            // 4-byte float). Entry i starts at 3 + 6i, so three entries need 21 bytes.
            UInt16 entityCount = BitConverter.ToUInt16(payload, 1);

            for (int i = 0; i < entityCount; i++)
            {
                // 2byte = id
                // 4 byte = value
                UInt16 id = BitConverter.ToUInt16(payload, 3 + i * 6);
                float value = BitConverter.ToSingle(payload, 3 + i * 6 + 2);

                reportedEntities.Add(new ReportEntity(id, value));
            }
        }

        /// <summary>
        /// Variable type - value pair, the
        /// relative order of (2 byte - 4byte) pairs are deduced from the
        /// setstateResponse message
        /// 
        /// 
        /// There is no reporting size information inlcuded,
        /// since the time of the variable reporting request was sent
        /// to the time of Reporting Response reception, no
        /// free information about new variables will have
        /// arrived.
        /// 
        /// Similarly there is no Variable id information, since it is also inferred
        /// from the state updaet request itself
        /// </summary>
        /// <param name="payload"></param>
        /// <param name="reportedDataLinks"></param>
        private void ParseEntitiesV2(byte[] payload, Dictionary<UInt16, Tuple<ReportingType, int>> reportedDataLinks)
        {
            // Values start right after the status byte, with no count and no ids. This relies on
            // reportedDataLinks enumerating in the same order the values appear in the payload.
            int idx = 1;
            foreach (var pair in reportedDataLinks)
            {
                UInt16 id = pair.Key;
                float value = 0.0f;

                // An unlisted type leaves value at 0 but still advances idx, so later values stay
                // aligned.
                switch (pair.Value.Item1)
                {
                    case ReportingType.FLOAT_4B:
                        value = BitConverter.ToSingle(payload, idx);
                        break;
                    case ReportingType.INT_2B:
                        value = BitConverter.ToInt16(payload, idx);
                        break;
                    case ReportingType.UINT_2B:
                        // The 16 bits are read as unsigned, so 0xFFFF gives 65535, not -1.
                        value = (UInt16)BitConverter.ToInt16(payload, idx);
                        break;
                    case ReportingType.INT_1B:
                        value = (SByte)payload[idx];
                        break;
                    case ReportingType.UINT_1B:
                        value = payload[idx];
                        break;
                    case ReportingType.BOOL_1B:
                        // The byte is kept as read, so any nonzero value stays as is rather than
                        // becoming 1.
                        value = payload[idx];
                        break;
                }

                reportedEntities.Add(new ReportEntity(id, value));

                // Item2 alone moves idx and must equal the width of the type. For example,
                // FLOAT_4B followed by INT_2B puts the second value at 5.
                idx += pair.Value.Item2;
            }

        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
