namespace FENLAVIK.Events
{
    /// <summary>
    /// Names of the histogram events sent through EventEmitter.Global.
    /// </summary>
    public static class Histogram
    {
        public const string TimeFrameChanged = "Histogram.TimeFrameChanged";
    }
}
