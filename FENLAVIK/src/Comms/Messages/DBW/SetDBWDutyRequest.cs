/*
 * Builds the DBW set-duty request; the sending constructor packs a module id and a duty value into
 * the payload.
 */
using System;
using System.Collections.Generic;

using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.DBW
{
    public class SetDBWDutyRequest : MessageRequest
    {
        /// <summary>
        /// The payload is five bytes: the module id, then the four-byte float from BitConverter in
        /// the machine's byte order.
        /// </summary>
        public SetDBWDutyRequest(byte module_id, float duty) : 
            base(MessageType.REQ, MessageClass.DBW, DBWCommand.SetDBWDuty)
        {
            List<byte> bytes = new List<byte>();
            bytes.Add(module_id);
            bytes.AddRange(BitConverter.GetBytes((float)duty));
            this.Payload.AddRange(bytes.ToArray());
        }

        /// <summary>
        /// The payload argument is not read, so Payload gets no bytes from it.
        /// </summary>
        public SetDBWDutyRequest(byte[] payload) : 
            base(MessageType.REQ, MessageClass.DBW, DBWCommand.SetDBWDuty)
        {
            // RX constructor
        }
        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
