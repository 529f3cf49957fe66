/*
 * Names the eight widget kinds a log review can hold, from trace and scatter views to tables,
 * notes and a session browser.
 */
namespace FENLAVIK.UI.Model.LogReview {
    public enum LogReviewWidgetType {
        VisualTraceLogger,
        ScatterPlot,
        StatsTable,
        SampleTable,
        MarkerEventList,
        Notes,
        ValueTile,
        SessionBrowser
    }
}
