/*
 * Serialises a password-lock change into a fixed layout: lock and temporary flags, six zero bytes,
 * a password zero-padded to 16 bytes, a contact padded to 96 bytes, a four-byte count, then two
 * bytes per locked id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.Comms.Messages.Sys
{
    public class PWLockSetStateRequest : MessageRequest
    {
        public const float ECU_UNLOCKED = 0.0f;
        public const float ECU_LOCKED = 1.0f;
        public const int PW_MAX_LEN = 16;
        public const int CONTACT_MAX_LEN = 96;

        public PWLockSetStateRequest(bool lockState, bool temporary, string password,
                                     string contact, List<ushort> lockedIds) :
                                     base(MessageType.REQ, MessageClass.Sys, SysCommand.PWLockSetState)
        {
            List<byte> payLoad = new List<byte>();

            payLoad.Add(Convert.ToByte(lockState));
            payLoad.Add(Convert.ToByte(temporary));

            payLoad.AddRange(new byte[6]);

            payLoad.AddRange(System.Text.Encoding.ASCII.GetBytes(password));
            // ASCII gives one byte per character, so each padded field is exactly its maximum
            // length; a longer string makes the padding length negative and the array creation
            // throws.
            payLoad.AddRange(new byte[PW_MAX_LEN - password.Length]);

            payLoad.AddRange(System.Text.Encoding.ASCII.GetBytes(contact));
            payLoad.AddRange(new byte[CONTACT_MAX_LEN - contact.Length]);

            // The count is an int written in machine byte order; with three ids the payload totals
            // 2+6+16+96+4+6 = 130 bytes.
            payLoad.AddRange(BitConverter.GetBytes(lockedIds.Count));

            foreach (ushort IDs in lockedIds)
            {
                payLoad.AddRange(BitConverter.GetBytes(IDs));
            }


            Payload.AddRange(payLoad);
        }

        public PWLockSetStateRequest(byte[] payload) : base(MessageType.REQ, MessageClass.Sys, SysCommand.PWLockSetState)
        { }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
