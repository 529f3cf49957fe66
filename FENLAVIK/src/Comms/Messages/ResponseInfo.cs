/*
 * Describes the response a request expects: the parameterless constructor means none is expected,
 * while the others record type, class, command and an optional entity id.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using System;

namespace FENLAVIK.Comms.Messages
{
    public class ResponseInfo
    {
        public bool HasResponse { get; private set; }

        public MessageType Type { get; private set; }
        public MessageClass Class { get; private set; }
        public MessageCommand Command { get; private set; }

        public bool HasId { get; private set; }
        public ushort Id { get; private set; }

        public ResponseInfo()
        {
            // Type, Class, Command and Id keep their default values here.
            HasResponse = false;
        }

        public ResponseInfo(MessageType type, MessageClass cls, MessageCommand command, bool hasId, ushort id)
        {
            HasResponse = true;
            Type = type;
            Class = cls;
            Command = command;
            HasId = hasId;
            Id = id;
        }

        /// <summary>
        /// Chains with hasId false and id 0, so Id carries no meaning.
        /// </summary>
        public ResponseInfo(MessageType type, MessageClass cls, MessageCommand command)
            : this(type, cls, command, false, 0)
        {
        }

        /// <summary>
        /// Chains with hasId true, so id 0 is a real id and only HasId tells it apart from no id.
        /// </summary>
        public ResponseInfo(MessageType type, MessageClass cls, MessageCommand command, ushort id)
            : this(type, cls, command, true, id)
        {
        }
    }
}
