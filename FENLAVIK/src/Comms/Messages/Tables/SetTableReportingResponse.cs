/*
 * Decodes the unit's reply to a reporting change into one Active flag.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using System;

namespace FENLAVIK.Comms.Messages.Tables
{
    public class SetTableReportingResponse : EntityMessageResponse
    {
        /// <summary>
        /// The public setter lets callers overwrite the decoded value.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// A payload of three bytes or fewer throws ArgumentOutOfRangeException from
        /// BitConverter.ToBoolean.
        /// </summary>
        public SetTableReportingResponse(byte[] payload) : base(MessageType.RSP, MessageClass.Tables, TablesCommand.SetTableReporting, payload)
        {
            // Byte 3 is the active flag, and any nonzero value reads as true.
            Active = BitConverter.ToBoolean(payload, 3);
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
