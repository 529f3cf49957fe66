/*
 * Declares a renderer that draws trace groups for a set of sessions, plus the cursor state, onto a
 * Graphics within the given bounds.
 */
using FENLAVIK.UI.Model.LogReview;
using System.Collections.Generic;
using System.Drawing;

namespace FENLAVIK.UI.Model.LogReview {
    public interface ILogReviewTraceRenderer {
        void Render(Graphics graphics, Rectangle bounds, IList<LogReviewTraceGroup> groups, IList<LogReviewSession> sessions, LogReviewCursorState cursor);
    }
}
