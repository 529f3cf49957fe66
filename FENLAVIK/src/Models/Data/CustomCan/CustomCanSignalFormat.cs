/*
 * Byte-coded value formats for custom CAN signals, numbered 0 to 3.
 */
using System;

namespace FENLAVIK.Models.Data.CustomCan
{
	public enum CustomCanSignalFormat : Byte
	{
		Unsigned = 0,
		Signed = 1,
		Bool = 2,
		Float32 = 3
	}
}
