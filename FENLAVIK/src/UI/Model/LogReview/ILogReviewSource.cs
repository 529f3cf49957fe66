/*
 * Contract for a log review source that has a display name and loads a LogReviewSession.
 */
namespace FENLAVIK.UI.Model.LogReview {
    public interface ILogReviewSource {
        string Name { get; }
        LogReviewSession Load();
    }
}
