/*
 * Byte codes 0 to 5 for reported value encodings, with every number fixed explicitly.
 */
using System;

namespace FENLAVIK.Models.Data
{
	public enum ReportingType : Byte
	{
		FLOAT_4B = 0,
		INT_2B = 1,
		UINT_2B = 2,
		INT_1B = 3,
		UINT_1B = 4,
		BOOL_1B = 5
	}
}
