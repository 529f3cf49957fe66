/*
 * Creates log review sources from the application's playback history, from a single CSV file, or
 * as a sequence of sources from a PC logging folder.
 */
using FENLAVIK.UI.Model.Main;

namespace FENLAVIK.UI.Model.LogReview
{
	public interface ILogReviewApplicationSourceFactory
	{
		ILogReviewSource CreatePlaybackHistorySource(IApplicationModel applicationModel);

		ILogReviewSource CreateCsvSource(string filePath);

		System.Collections.Generic.IEnumerable<ILogReviewSource> CreatePcLoggingFolderSources(string folderPath);
	}
}
