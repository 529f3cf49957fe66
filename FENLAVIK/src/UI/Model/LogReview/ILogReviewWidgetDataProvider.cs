/*
 * Two contracts for log review widgets. The first exposes the loaded sessions, the active session
 * and two settable cursor positions in seconds. The second builds a WinForms control for a
 * LogReviewWidget.
 */
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.LogReview {
    public interface ILogReviewWidgetDataProvider {
        IList<LogReviewSession> Sessions { get; }
        LogReviewSession ActiveSession { get; }
        double CursorASeconds { get; set; }
        double CursorBSeconds { get; set; }
    }

    public interface ILogReviewWidgetFactory {
        System.Windows.Forms.Control CreateWidget(LogReviewWidget widget);
    }
}
