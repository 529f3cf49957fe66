/*
 * Reads the unit's reply to a lock-state change: the raw lock byte and the temporary flag, set
 * once in the constructor and read-only from outside.
 */
using System;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.Comms.Messages.Sys
{
    public class PWLockSetStateResponse : MessageResponse
    {
        public const float ECU_UNLOCKED = 0.0f;
        public const float ECU_LOCKED = 1.0f;

        /// <summary>
        /// The byte is stored as sent, so values other than 0 and 1 pass through.
        /// </summary>
        public byte Locked { get; protected set; }
        public bool Temporary { get; protected set; }

        /// <summary>
        /// A payload shorter than three bytes throws IndexOutOfRangeException.
        /// </summary>
        public PWLockSetStateResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Sys, SysCommand.PWLockSetState, payload)
        {
            // Byte 1 is the lock state and byte 2 the temporary flag, where any nonzero value
            // reads as true.
            Locked = payload[1];
            Temporary = Convert.ToBoolean(payload[2]);
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
