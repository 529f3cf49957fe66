/*
 * Loads a CSV log into an import result, and saves or loads session metadata by file path.
 */
namespace FENLAVIK.UI.Model.LogReview
{
	public interface ILogReviewImporter
	{
		LogReviewCsvImportResult LoadCsv(string filePath);

		void SaveMetadata(LogReviewSession session, string filePath);

		LogReviewSessionMetadata LoadMetadata(string filePath);
	}
}
