namespace FENLAVIK.UI
{
    /// <summary>
    /// Formats the numeric code that error captions end with, so a report names the failing step.
    /// </summary>
    public static class ErrorCodes
    {
        public static string GetFormat(int code)
        {
            return string.Format(" (error {0})", code);
        }
    }
}
