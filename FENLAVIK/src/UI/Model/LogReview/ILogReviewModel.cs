/*
 * Holds a workspace, with methods to add and remove review sessions.
 */
namespace FENLAVIK.UI.Model.LogReview
{
	public interface ILogReviewModel
	{
		LogReviewWorkspace Workspace { get; }

		void AddSession(LogReviewSession session);

		void RemoveSession(LogReviewSession session);
	}
}
