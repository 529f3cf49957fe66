namespace FENLAVIK.Events
{
    /// <summary>
    /// Names of the application-wide events sent through EventEmitter.Global.
    /// </summary>
    public static class ApplicationGlobal
    {
        public const string Close = "ApplicationGlobal.Close";
        public const string AddWidget = "ApplicationGlobal.AddWidget";
        public const string CriticalError = "ApplicationGlobal.CriticalError";
        public const string CustomCanReservedIds = "ApplicationGlobal.CustomCanReservedIds";
    }
}
