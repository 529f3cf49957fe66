/*
 * Adds a status to reply frames, read from the first payload byte.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages
{
    public abstract class MessageResponse : MessageFrame, IMessageResponse
    {
        #region Properties
        public MessageStatus Status { get; protected set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds a payload that holds only the status byte, so Payload.Count is 1.
        /// </summary>
        public MessageResponse(MessageType messageType, MessageClass messageClass, MessageCommand commandId, MessageStatus status) : this (messageType, messageClass, commandId, new byte[] { (byte)status })
        {}

        /// <summary>
        /// payload must be non-null and non-empty, or reading payload[0] throws. The status byte
        /// stays in Payload, so it counts toward the length, the checksum and Equals.
        /// </summary>
        public MessageResponse(MessageType messageType, MessageClass messageClass, MessageCommand commandId, byte[] payload) : base(messageType, messageClass, commandId, payload)
        {
            // The message's first payload byte is the message's status.
            Status = (MessageStatus) (payload[0]);
        }
        #endregion
    }
}
