using System;
using System.Collections.Generic;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Enumerations;

namespace FENLAVIK.Comms.Messages.Sys
{
    /// <summary>
    /// Response to a GetHashRequest
    /// this is for overall hash
    /// </summary>
    public class GetHashResponse : MessageResponse
    {
        /// <summary>
        /// Contains Mode and Overall hash in upper and lower level
        /// of key/value pair
        /// </summary>
        public HashReqMode Mode;
        public ushort OverallHash;

        /// <summary>
        /// Contains hash for each component of the system
        /// (value is valid only if
        /// HashReqMode is DETAILED
        /// </summary>
        public Dictionary<ushort, ushort> Hashes = new Dictionary<ushort, ushort>();

        /// <summary>
        /// Reads status at 0, mode at 1 and the overall hash at 2..3. In DETAILED mode a 2-byte
        /// count follows at 4, then that many 4-byte id/hash pairs, so two pairs make a 14-byte
        /// payload.
        /// </summary>
        public GetHashResponse(byte[] payload) : base(
            MessageType.RSP,
            MessageClass.Sys,
            SysCommand.GetHash,
            payload)
        {
            // payload[0] is status, already processed in base class
            Mode = (HashReqMode)payload[1];
            OverallHash = BitConverter.ToUInt16(payload, 2);

            int idx = 4;
            if (Mode == HashReqMode.DETAILED)
            {
                ushort hashCount = BitConverter.ToUInt16(payload, idx);
                idx += 2;
                for (int i = 0; i < hashCount; i++)
                {
                    ushort id = BitConverter.ToUInt16(payload, idx);
                    idx += 2;
                    ushort hash = BitConverter.ToUInt16(payload, idx);
                    idx += 2;

                    // A repeated id makes Dictionary.Add throw, so ids must be unique within one
                    // response.
                    Hashes.Add(id, hash);
                }
            }
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
