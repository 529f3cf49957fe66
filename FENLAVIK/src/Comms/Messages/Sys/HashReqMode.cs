/*
 * Byte-backed hash request mode, so a raw byte can be cast straight to it.
 */
using System;

namespace FENLAVIK.Comms.Messages.Sys
{
	public enum HashReqMode : Byte
	{
		OVERALL = 0,
		DETAILED = 1
	}
}
