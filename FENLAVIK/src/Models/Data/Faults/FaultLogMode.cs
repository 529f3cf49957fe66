/*
 * Byte-coded fault logging mode: off, faults only, or faults and events.
 */
using System;

namespace FENLAVIK.Models.Data.Faults
{
	public enum FaultLogMode : Byte
	{
		Off = 0x00,
		FaultsOnly = 0x01,
		FaultsAndEvents = 0x02
	}
}
