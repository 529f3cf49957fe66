/*
 * Builds a request that turns reporting for one table on or off; the base entity request carries
 * the id, and this class appends one flag.
 */
using System;  
using FENLAVIK.Comms.Messages.Enumerations.Class; 
using FENLAVIK.Comms.Messages.Enumerations.Commands; 
using FENLAVIK.Comms.Messages.Enumerations.Type; 
 
namespace FENLAVIK.Comms.Messages.Tables 
{ 
    public class SetTableReportingRequest : EntityMessageRequest 
    { 
        public SetTableReportingRequest(ushort id, bool active) : base(MessageType.REQ, MessageClass.Tables, TablesCommand.SetTableReporting, id)
        {
            // One byte follows the table id: 1 turns reporting on, 0 turns it off.
            Payload.Add(Convert.ToByte(active));
        }
         
        /// <summary>
        /// Double dispatch: the visitor handles this exact type.
        /// </summary>
        public override T Accept<T>(IMessageVisitor<T> visitor)  
        {  
            return visitor.Visit(this);  
        } 
    } 
}
