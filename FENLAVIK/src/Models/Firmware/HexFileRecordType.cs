/*
 * Byte values 0 to 5 that line up with the record-type field of Intel HEX records.
 */
using System;

namespace FENLAVIK.Models.Firmware
{
	public enum HexFileRecordType : Byte
	{
		Data = 0x00,
		EoF = 0x01,
		ExtendedSegmentAddress = 0x02,
		StartSegmentAddress = 0x03,
		ExtLinearAddress = 0x04,
		StartLinearAddress = 0x05
	}
}
