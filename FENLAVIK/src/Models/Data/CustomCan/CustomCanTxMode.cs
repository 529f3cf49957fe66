/*
 * Byte-coded transmit modes for custom CAN messages, numbered 0 to 2.
 */
using System;

namespace FENLAVIK.Models.Data.CustomCan
{
	public enum CustomCanTxMode : Byte
	{
		Periodic = 0,
		EventDrivenPeriodic = 1,
		EventDrivenOneShot = 2
	}
}
