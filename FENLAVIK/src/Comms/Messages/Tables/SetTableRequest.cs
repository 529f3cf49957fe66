/*
 * Sends a whole table. The model is serialised, and the payload is the byte count as two bytes
 * followed by those bytes; the model is kept on TableModel.
 */
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Models.Data.Table;
using System;
using System.Collections.Generic;
using System.Linq;


namespace FENLAVIK.Comms.Messages.Tables
{
    public class SetTableRequest : EntityMessageRequest
    {
        public TableModel TableModel { get; private set; }
        private ushort size;

        public SetTableRequest(TableModel table) : base(MessageType.REQ, MessageClass.Tables, TablesCommand.SetTable, table.Id)
        {
            var bytes = table.Serialize();

            TableModel = table;
            // The cast wraps above 65535; for example, a 300-byte table gives the prefix 2C 01 on
            // a little-endian host and a 302-byte payload.
            size = (ushort)bytes.Count();

            List<byte> payLoad = new List<byte>();
            payLoad.AddRange(BitConverter.GetBytes(size));
            payLoad.AddRange(bytes);

            Payload.AddRange(payLoad.ToArray());
        }

        public override string ToString()
        {
            return base.ToString() + " " + Command + " " + Id;
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
