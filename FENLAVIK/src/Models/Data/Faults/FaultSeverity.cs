/*
 * Byte-coded severities from Info (0) to Critical (3), so comparing the numbers follows the order
 * of the listing.
 */
using System;

namespace FENLAVIK.Models.Data.Faults
{
	public enum FaultSeverity : Byte
	{
		Info = 0x00,
		Warning = 0x01,
		Fault = 0x02,
		Critical = 0x03
	}
}
