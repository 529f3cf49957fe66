/*
 * Five named alignment choices for comparing log review sessions, such as by start time, first
 * sample or first marker.
 */
namespace FENLAVIK.UI.Model.LogReview {
    public enum LogReviewCompareAlignmentMode {
        AbsoluteStartTime,
        FirstSample,
        FirstMarker,
        ManualCursor,
        BestFitChannel
    }
}
