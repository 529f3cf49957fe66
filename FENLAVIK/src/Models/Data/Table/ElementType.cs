/*
 * Byte-backed table element roles, numbered implicitly 0, 1 and 2.
 */
using System;

namespace FENLAVIK.Models.Data.Table
{
	public enum ElementType : Byte
	{
		INPUT_0,
		INPUT_1,
		OUTPUT
	}
}
