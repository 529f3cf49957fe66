/*
 * Trigger input identifiers stored in one byte: Crank is 0 and Cam is 1.
 */
namespace FENLAVIK.UI.Model.TriggerLogger
{
    public enum TriggerLoggerChannel : byte
    {
        Crank,
        Cam,
    }
}
