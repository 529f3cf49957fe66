/*
 * Builds the request to fetch one table. It sends only the table's id and keeps the TableModel it
 * came from on the TableModel property.
 */
using System;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.Comms.Messages.Tables
{
    public class GetTableRequest : EntityMessageRequest
    {
        public TableModel TableModel { get; private set; }
        public GetTableRequest(TableModel table) : base(MessageType.REQ, MessageClass.Tables, TablesCommand.GetTable, table.Id)
        {
            TableModel = table;
            // Writes the id to standard output with no separator, for example "Getting12" for id
            // 12.
            Console.Out.WriteLine("Getting" + table.Id);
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
