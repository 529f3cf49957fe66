/*
 * Lists the application actions, such as calibration loading, logging and autotune, as int-backed
 * values numbered from zero in declaration order, so inserting a member renumbers those after it.
 */
namespace FENLAVIK.UI.Model.Main
{
    /// <summary>
    /// Operations whose preconditions ApplicationModel.CanPerformOperation checks.
    /// </summary>
    public enum AppOperation : int
    {
        LoadCalibration,
        SaveCalibration,
        FWUpdate,
        StartLogging,
        ConfigureLogging,
        StopLogging,
        AddLoggingMarker,
        OnboardDatalogging,
        TriggerLogging,
        EditCalibrationNotes,
        StartAutotune,
        RequestLTTReporting,
        FilterByECUInfo,
        DBWAutoCalib,
        CustomCan
    }
}
