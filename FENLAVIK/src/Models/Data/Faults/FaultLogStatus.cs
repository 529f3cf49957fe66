/*
 * Byte-coded fault log status. Any other byte can still be cast to this type, but it will not
 * match a named member.
 */
using System;

namespace FENLAVIK.Models.Data.Faults
{
	public enum FaultLogStatus : Byte
	{
		Ok = 0x00,
		PendingErase = 0x01,
		FlashError = 0x02,
		NotInitialised = 0x03
	}
}
