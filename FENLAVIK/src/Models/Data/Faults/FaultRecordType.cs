/*
 * Byte-coded fault record kinds; Unknown is 0 and is therefore the default.
 */
using System;

namespace FENLAVIK.Models.Data.Faults
{
	public enum FaultRecordType : Byte
	{
		Unknown = 0x00,
		Occurrence = 0x01,
		Checkpoint = 0x02,
		Clear = 0x03,
		Config = 0x04
	}
}
