/*
 * Chooses between automatic and manual scaling for a log review trace.
 */
namespace FENLAVIK.UI.Model.LogReview {
    public enum LogReviewTraceScaleMode {
        Auto,
        Manual
    }
}
