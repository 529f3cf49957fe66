/*
 * Canvas state made of a read-only layout and a settable edit-mode flag.
 */
namespace FENLAVIK.UI.Model.LogReview
{
	public interface ILogReviewCanvasModel
	{
		LogReviewLayout Layout { get; }

		bool IsEditMode { get; set; }
	}
}
