/*
 * Builds the StoreInNVM request for one table, sending only the table id through the entity base
 * class. The model is held in a private property and is not added to the payload.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.Comms.Messages.Tables
{
    public class StoreTableRequest : EntityMessageRequest
    {
        private TableModel TableModel { get; set; }
        public StoreTableRequest(TableModel tableModel) : base(MessageType.REQ, MessageClass.Tables, TablesCommand.StoreInNVM, tableModel.Id)
        {
            TableModel = tableModel;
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
