/*
 * Models the status code carried by responses as a set of typed instances: codes 0 to 8 run from
 * Success through the failure kinds to ProtocolBusy, and Unknown takes 255. Each value is a
 * private nested subclass fixing its byte code and name, and one also supplies a description
 * through the three-argument constructor. The implicit operators convert between a status and its
 * byte, and IsSuccessful lets callers test for code 0 without comparing bytes.
 */
using System;

namespace FENLAVIK.Comms.Messages.Enumerations.Status
{
    /// <summary>
    /// If a message is a response message, that message should contain a status
    /// code that will represent the result of the original request. The Status
    /// enumeration class is an enumeration class intended to represent the 
    /// possibilities of the Status code received in a response message. This class
    /// should only be used in Response Messages. Do not use this class within 
    /// Request messages.
    /// </summary>
    public class MessageStatus : Enumeration
    {
        public static MessageStatus Success = new SuccessMessageStatus();
        public static MessageStatus Failure = new FailureMessageStatus();
        public static MessageStatus InvalidParam = new InvalidParamMessageStatus();
        public static MessageStatus UnsupportedRequest = new UnsupportedRequestMessageStatus();
        public static MessageStatus InsufficientMemory = new InsufficientMemoryMessageStatus();
        public static MessageStatus FailedCRC = new FailedCRCMessageStatus();
        public static MessageStatus FailedFlashWrite = new FailedFlasWriteMessageStatus();
        public static MessageStatus ModelFeatureLockdown = new ModelFeatureLockdownMessageStatus();
        public static MessageStatus ProtocolBusy = new ProtocolBusyMessageStatus();
        /// <summary>
        /// Unknown sits at 255, apart from the contiguous 0 to 8 range, leaving 9 to 254 unused.
        /// </summary>
        public static MessageStatus Unknown = new UnknownMessageStatus();

        protected MessageStatus(byte value, string name) : base(value, name) { 
        }

        /// <summary>
        /// Overload for statuses that carry a description besides the name; only
        /// ModelFeatureLockdown uses it here.
        /// </summary>
        protected MessageStatus(byte value, string name, string description) : base(value, name, description)
        {
        }

        public static implicit operator byte(MessageStatus e)
        {
            return e.Value;
        }

        /// <summary>
        /// Maps a received status byte via Enumeration.FromValue; what comes back for a byte with
        /// no matching instance, such as 9, is decided there.
        /// </summary>
        public static implicit operator MessageStatus(byte e)
        {
            return FromValue<MessageStatus>(e);
        }

        /// <summary>
        /// True only when this instance equals Success, code 0; FailedCRC, ProtocolBusy, Unknown
        /// and every other status give false, with equality as Enumeration defines it.
        /// </summary>
        public bool IsSuccessful()
        {
            return Equals(Success);
        }

        private class SuccessMessageStatus : MessageStatus
        {
            public SuccessMessageStatus() : base(0, "Success") { }
        }

        private class FailureMessageStatus : MessageStatus
        {
            public FailureMessageStatus() : base(1, "Failure") { }
        }

        private class InvalidParamMessageStatus : MessageStatus
        {
            public InvalidParamMessageStatus() : base(2, "Invalid Parameter") { }
        }

        private class UnsupportedRequestMessageStatus : MessageStatus
        {
            public UnsupportedRequestMessageStatus() : base(3, "Unsupported Request") { }
        }

        private class InsufficientMemoryMessageStatus : MessageStatus
        {
            public InsufficientMemoryMessageStatus() : base(4, "Insufficient Memory") { }
        }

        private class FailedCRCMessageStatus : MessageStatus
        {
            public FailedCRCMessageStatus() : base(5, "Failed CRC") { }
        }

        private class FailedFlasWriteMessageStatus : MessageStatus
        {
            public FailedFlasWriteMessageStatus() : base(6, "Failed Flash Write") { }
        }

        private class ModelFeatureLockdownMessageStatus : MessageStatus
        {
            public ModelFeatureLockdownMessageStatus() : base(7, "Model/Feature Lock-Down",
                "One or more fields which you are trying to change in the data model are locked by the ECU.") { }
        }

        private class ProtocolBusyMessageStatus : MessageStatus
        {
            public ProtocolBusyMessageStatus() : base(8, "Protocol Busy") { }
        }

        private class UnknownMessageStatus : MessageStatus
        {
            public UnknownMessageStatus() : base(255, "Unknown") { }
        }
    }
}
