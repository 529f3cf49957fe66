namespace FENLAVIK.UI.Views.Help.Resources
{
    /// <summary>
    /// Reports progress for one file.
    /// </summary>
    public interface IDownloadProgressView
    {
        /// <summary>
        /// Reports progress of the current file update process
        /// </summary>
        /// <param name="progress">Current progress</param>
        /// <param name="total">Total progress</param>
        void ReportFileProgress(int progress, int total);
    }
}
