/*
 * Decodes raw frames by handing them down a chain of factories, one byte per level. Each
 * AbstractMessageFactory looks up the byte at index in its table and calls the factory it finds
 * with index plus one. The chain goes from message type, to message class, to a command factory
 * that builds the message object. MessageFactory is the entry point: it catches exceptions from
 * the chain and logs null results.
 */
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.Factory.Type;

namespace FENLAVIK.Comms.Messages.Factory {
    using System;
    using System.Collections.Generic;
    using Util.Log;

    /// <summary>
    /// Each implementation reads bytes from index onward and returns a message or null.
    /// </summary>
    public interface IMessageFactory {
        MessageFrame createMessage(byte[] bytes, int index);
    }

    public class AbstractMessageFactory : IMessageFactory {
        /// <summary>
        /// Keyed by the byte this level decodes; only subclass constructors fill it.
        /// </summary>
        protected Dictionary<byte, IMessageFactory> MessageFactories { get; private set; } = new Dictionary<byte, IMessageFactory>();

        public virtual MessageFrame createMessage(byte[] bytes, int index) {
            MessageFrame result = null;

            IMessageFactory messageFactory;
            if (MessageFactories.TryGetValue(bytes[index], out messageFactory)) {
                // For example, entering at index 2 reads the type at bytes[2], the class at
                // bytes[3] and the command at bytes[4], with the payload from bytes[5].
                result = messageFactory.createMessage(bytes, index + 1);
            }
            else {
                // The log reads fixed positions 2, 3 and 4, which line up with type, class and
                // command only when the chain starts at index 2.
                Logger.LogError("{0}:{1}:[byte = {2}] [index = {3}] Factory not found [ factory = {4}].([MessageType={5}] [MessageClass={6}] [MessageCommandId={7}])", "AbstractMessageFactory", "createMessage", bytes[index], index, GetType().Name, bytes[2], bytes[3], bytes[4]);
            }

            return result;
        }

        private static ILogger Logger { get; set; } = LogRepository.Instance["Core"];
    }

    public class MessageFactory : AbstractMessageFactory {


        public MessageFactory() {
            MessageFactories.Add((byte)MessageType.REQ, new MessageRequestFactory());
            MessageFactories.Add((byte)MessageType.RSP, new MessageResponseFactory());
        }

        public override MessageFrame createMessage(byte[] bytes, int index) {
            MessageFrame result = null;

            try {
                // Any exception thrown deeper in the chain, including a rethrown reporting parse
                // error, is logged here and becomes a null result.
                result = base.createMessage(bytes, index);
            }
            catch (Exception e) {
                Logger.LogError("{0}:{1}:Unexpected exception:{2}{3}.", "MessageFactory", "createMessage", Environment.NewLine, e.StackTrace);
            }

            if (null == result) {
                // The logged bytes are taken relative to index: type, class and command at index,
                // index plus one and index plus two.
                Logger.LogVerbose("{0}:{1}:Result is null. Serious error ([MessageType={2}] [MessageClass={3}] [MessageCommandId={4}]). ", "MessageFactory", "createMessage", bytes[index], bytes[index + 1], bytes[index + 2]);
            }

            return result;
        }

        private static ILogger Logger { get; set; } = LogRepository.Instance["Core"];

    }
}
