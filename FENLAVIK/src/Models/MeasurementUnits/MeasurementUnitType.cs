/*
 * Bit-flag units that can be combined; for example, Volt | kPa gives 4 | 8 = 12.
 */
using System;

namespace FENLAVIK.Models.MeasurementUnits
{
	[Flags]
	public enum MeasurementUnitType
	{
		/// <summary>
		/// Its mask is zero, so HasFlag(Unknown) returns true for every value.
		/// </summary>
		Unknown = 0,
		Raw = 1 << 0,
		Ohm = 1 << 1,
		Volt = 1 << 2,
		kPa = 1 << 3,
		PSI = 1 << 4,
		Celsius = 1 << 5,
		Fahrenheit = 1 << 6
	}
}
