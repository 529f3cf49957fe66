/*
 * Five kinds of source a log review session can come from, including CSV files, a logging folder
 * and playback history.
 */
namespace FENLAVIK.UI.Model.LogReview {
    public enum LogReviewSourceType {
        PlaybackHistory,
        CsvFile,
        PcLoggingFolder,
        OnBoardCsv,
        Calculated
    }
}
