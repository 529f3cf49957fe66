/*
 * Byte-coded table shapes numbered by position, so T1x2 is 4 and T8x8 is 5. Inserting a member
 * earlier in the list would shift those values.
 */
using System;

namespace FENLAVIK.Models.Data.Table
{
	public enum TableType : Byte
	{
		T1x16,
		T1x32,
		T16x16,
		T32x32,
		T1x2,
		T8x8
	}
}
