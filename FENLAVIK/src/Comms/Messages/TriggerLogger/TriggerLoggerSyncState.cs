/*
 * Byte-coded sync progress, numbered 0 (NotSynced) to 4 (FullySyncedReporting).
 */
using System;

namespace FENLAVIK.Comms.Messages.TriggerLogger
{
	public enum TriggerLoggerSyncState : Byte
	{
		NotSynced = 0x00,
		CrankHalfSynced = 0x01,
		CrankSynced = 0x02,
		CrankAndCamSyncedWaiting = 0x03,
		FullySyncedReporting = 0x04
	}
}
