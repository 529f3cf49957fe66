/*
 * Log review analysis: statistics for one channel over a window given in seconds, event detection
 * on one channel by index, and a new difference session built from two sessions for named channels
 * under an alignment mode.
 */
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.LogReview
{
	public interface ILogReviewAnalysisService
	{
		LogReviewChannelStats CalculateStats(LogReviewSession session, int channelIndex, double startSeconds, double endSeconds);

		IList<LogReviewEvent> DetectEvents(LogReviewSession session, int channelIndex);

		LogReviewSession CreateDifferenceSession(
			LogReviewSession baseline,
			LogReviewSession compare,
			IEnumerable<string> channelNames,
			LogReviewCompareAlignmentMode alignmentMode
		);
	}
}
