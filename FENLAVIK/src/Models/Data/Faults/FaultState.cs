/*
 * Byte-coded fault states, numbered 0 (Idle) to 4 (Stored).
 */
using System;

namespace FENLAVIK.Models.Data.Faults
{
	public enum FaultState : Byte
	{
		Idle = 0x00,
		Pending = 0x01,
		Active = 0x02,
		Cooldown = 0x03,
		Stored = 0x04
	}
}
