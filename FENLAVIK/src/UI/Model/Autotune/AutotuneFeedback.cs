namespace FENLAVIK.UI.Model.Autotune
{
    /// <summary>
    /// How the measured mixture compares with the target at the current cell.
    /// </summary>
    public enum AutotuneFeedback
    {
        Correct,
        ToLean,
        ToRich,
        OffCeter
    }
}
