/*
 * Byte code that separates faults (0) from events (1).
 */
using System;

namespace FENLAVIK.Models.Data.Faults
{
	public enum FaultKind : Byte
	{
		Fault = 0x00,
		Event = 0x01
	}
}
