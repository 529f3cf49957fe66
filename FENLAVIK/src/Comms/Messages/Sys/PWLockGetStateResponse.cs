/*
 * Decodes the password-lock state reply: byte 1 is the lock value, byte 2 is the temporary flag,
 * and every byte from index 3 onward is the contact text.
 */
using System;
using System.Linq;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.Comms.Messages.Sys
{
    public class PWLockGetStateResponse : MessageResponse
    {
        public const float ECU_UNLOCKED = 0.0f;
        public const float ECU_LOCKED = 1.0f;
        
        public byte Locked { get; protected set; }
        public bool Temporary { get; protected set; }
        public string TunerContact { get; protected set; }

        public PWLockGetStateResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Sys, SysCommand.PWLockGetState, payload)
        {
            Locked = payload[1];
            // Any nonzero byte reads as true; the contact string keeps any trailing NUL padding,
            // because GetString does not stop at zero bytes.
            Temporary = Convert.ToBoolean(payload[2]);
            TunerContact = System.Text.Encoding.UTF8.GetString(payload.Skip(3).ToArray());
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
