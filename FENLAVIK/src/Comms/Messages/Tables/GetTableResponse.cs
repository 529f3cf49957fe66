/*
 * Extracts a serialised table from a get-table reply. A two-byte length is read at offset 3, and
 * that many bytes from offset 5 are copied into SerializedTable.
 */
using System;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Tables
{
    public class GetTableResponse : EntityMessageResponse
    {
        public byte[] SerializedTable { get; private set; }
        public GetTableResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Tables, TablesCommand.GetTable, payload)
        {
            int size = BitConverter.ToUInt16(payload, 3);
            SerializedTable = new byte[size];
            // For example, length bytes 10 00 on a little-endian host copy 16 bytes from offsets 5
            // to 20; a shorter payload makes Array.Copy throw.
            Array.Copy(payload, 5, SerializedTable, 0, size);
        }

        public override string ToString()
        {
            return base.ToString() + " " +Command + " " + Id;
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
