/*
 * Sync stages stored in one byte, numbered from NotSynced (0) to FullySyncedReporting (4).
 */
namespace FENLAVIK.UI.Model.TriggerLogger
{
    public enum TriggerLoggerSyncState : byte
    {
        NotSynced,
        CrankHalfSynced,
        CrankSynced,
        CrankAndCamSyncedWaiting,
        FullySyncedReporting
    }
}
