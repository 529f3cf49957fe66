/*
 * Models one message of a binary framed protocol and turns it into bytes. The layout is a fixed
 * two-byte start marker, a 16-bit payload length, one byte each for type, class and command, the
 * payload, and an optional 16-bit checksum. Concrete frames derive from this class and implement
 * Accept, so visitors can dispatch on their runtime type. The checksum covers only type, class,
 * command and payload, so ToArray and ComputeCrc must agree on that field order.
 */
using FENLAVIK.Comms.Messages.Enumerations;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Type;

using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLAVIK.Comms.Messages
{
    public abstract class MessageFrame : IMessageFrame
    {
        /// <summary>
        /// Written first by ToArray and left out of both the length field and the checksum.
        /// </summary>
        public static readonly byte[] StartOfFrame = { 0x4D, 0x45 };

        public abstract T Accept<T>(IMessageVisitor<T> visitor);

        #region Properties
        public MessageType Type { get; protected set; }
        public MessageClass Class { get; protected set; }
        public MessageCommand Command { get; protected set; }
        /// <summary>
        /// Starts empty so the constructors can append to it; responses also keep their status byte
        /// here.
        /// </summary>
        public List<byte> Payload { get; protected set; } = new List<byte>();
        #endregion

        #region Constructors
        /// <summary>
        /// Delegates with a null payload, which leaves Payload empty.
        /// </summary>
        public MessageFrame(MessageType messageType, MessageClass messageClass, MessageCommand commandId) : this(messageType, messageClass, commandId, null)
        {}

        public MessageFrame(MessageType messageType, MessageClass messageClass, MessageCommand messageCommand, byte[] payload)
        {
            Type = messageType;
            Class = messageClass;
            Command = messageCommand;

            if (payload != null)
            {
                // AddRange copies the bytes into the list, so later changes to the caller's array
                // do not affect the frame.
                Payload.AddRange(payload);
            }
        }
        #endregion

        #region Functions
        public byte[] ToArray()
        {
            return ToArray(true);
        }

        /// <summary>
        /// For a 2-byte payload the layout is marker (2), length (2), type, class, command, payload
        /// (2) and checksum (2), giving 11 bytes; without the checksum it is 9.
        /// </summary>
        public byte[] ToArray(bool includeCrc)
        {
            var bytes = new List<byte>();

            bytes.AddRange(StartOfFrame);
            // BitConverter uses the host's byte order, little-endian on common .NET platforms, so
            // a length of 3 is written as 03 00.
            bytes.AddRange(BitConverter.GetBytes((ushort)Payload.Count));
            bytes.Add((byte)Type);
            bytes.Add((byte)Class);
            bytes.Add((byte)Command);
            bytes.AddRange(Payload);

            if (includeCrc)
            {
                // Written in the same host byte order, so on little-endian hosts the low sum comes
                // first.
                bytes.AddRange(BitConverter.GetBytes(ComputeCrc()));
            }

            return bytes.ToArray();
        }

        public ushort ComputeCrc()
        {
            var data = new List<byte>()
            {
                (byte)Type,
                (byte)Class,
                (byte)Command
            };
            data.AddRange(Payload);

            return ComputeCrc(data.ToArray());
        }

        /// <summary>
        /// Fletcher-16 style sums modulo 255: lo adds each byte and hi adds each new lo. For {1,
        /// 2}, lo goes 1 then 3 and hi goes 1 then 4, giving 0x0403; an empty array gives 0.
        /// </summary>
        public static ushort ComputeCrc(byte[] data)
        {
            ushort lo_byte = 0;
            ushort hi_byte = 0;

            for (int i = 0; i < data.Length; i++)
            {
                lo_byte = (ushort)((lo_byte + data[i]) % 255);
                hi_byte = (ushort)((hi_byte + lo_byte) % 255);
            }

            return (ushort)((hi_byte << 8) | lo_byte);
        }

        /// <summary>
        /// Compares type, class, command and then the payload bytes in order. This is an overload,
        /// not an override of object.Equals, and a null msg throws on the first property access.
        /// </summary>
        public bool Equals(MessageFrame msg)
        {
            if (Type != msg.Type)
            {
                return false;
            }
            if (Class != msg.Class)
            {
                return false;
            }
            if (Command != msg.Command)
            {
                return false;
            }

            if (!Payload.SequenceEqual(msg.Payload))
            {
                return false;
            }

            return true;
        }

        public override string ToString()
        {
            // Prefixes the object's hash code; the bracketed number is the payload byte count.
            return GetHashCode().ToString() + " " + Type?.ToString() + " " + Class?.ToString() + "." + Command?.ToString() + " [" + Payload.Count + "]";
        }

        public string ToString(bool printPayload)
        {
            var toString = ToString();

            if (printPayload)
            {
                // Appends the full serialized frame, checksum included, as hyphen-separated hex
                // pairs.
                toString += "\n" + BitConverter.ToString(ToArray());
            }

            return toString;
        }
        #endregion
    }
}
