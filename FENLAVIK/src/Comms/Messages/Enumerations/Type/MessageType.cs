namespace FENLAVIK.Comms.Messages.Enumerations.Type
{
    /// <summary>
    /// All messages contain information about whether a message is a Request
    /// or a Response, which class the message is, and what command the message
    /// represents. Most messages have one response for every request, although some
    /// messages do not require a response.
    /// </summary>
    public abstract class MessageType : Enumeration
    {
        /// <summary>
        /// Request goes on the wire as 0 and response as 15; the byte conversions below map between
        /// these values and the two shared instances.
        /// </summary>
        public static MessageType REQ = new RequestMessageType();
        public static MessageType RSP = new ResponseMessageType();

        protected MessageType(byte value, string name) : base(value, name)
        {
        }

        public static implicit operator byte(MessageType e)
        {
            return e.Value;
        }

        /// <summary>
        /// Maps a received type byte back through FromValue; only 0 and 15 are defined here.
        /// </summary>
        public static implicit operator MessageType(byte e)
        {
            return FromValue<MessageType>(e);
        }

        private class RequestMessageType : MessageType 
        {
            public RequestMessageType() : base(0, "Request") { }
        }
        private class ResponseMessageType : MessageType 
        {
            public ResponseMessageType() : base(15, "Response") { }
        }
    }
}
