/*
 * Saves a layout to a file path and loads a layout back from one.
 */
namespace FENLAVIK.UI.Model.LogReview
{
	public interface ILogReviewLayoutStore
	{
		void Save(LogReviewLayout layout, string filePath);

		LogReviewLayout Load(string filePath);
	}
}
