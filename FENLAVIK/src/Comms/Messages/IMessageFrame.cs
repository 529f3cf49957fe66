/*
 * Shared shape of a protocol frame: type, class and command enums plus a byte payload list. A
 * frame can be turned into a byte array with ToArray, or dispatched to a visitor that returns T.
 */
using System;
using System.Collections.Generic;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages
{
	public interface IMessageFrame
	{
		MessageType Type { get; }

		MessageClass Class { get; }

		MessageCommand Command { get; }

		List<byte> Payload { get; }

		byte[] ToArray();

		T Accept<T>(IMessageVisitor<T> visitor);
	}
}
