/*
 * Describes a request to move between resource view pages, holding the current index and the
 * target index; AllowPageChange and NextPageIndex stay settable, so a receiver can block or
 * redirect the change.
 */
namespace FENLAVIK.UI.Views.Help.Resources
{
    public class ResourcesViewPageEvent : IResourcesViewPageEvent
    {
        public bool AllowPageChange { get; set; }
        public int CurrentPageIndex { get; }
        public int NextPageIndex { get; set; }

        public ResourcesViewPageEvent(int currentPageIndex)
        {
            this.CurrentPageIndex = currentPageIndex;
            // The one-argument form targets the following page, e.g. current 2 gives next 3, and
            // allows the change.
            this.NextPageIndex = currentPageIndex + 1;
            this.AllowPageChange = true;
        }

        public ResourcesViewPageEvent(int currentPageIndex, int nextPageIndex, bool allowPageChange)
        {
            this.CurrentPageIndex = currentPageIndex;
            this.NextPageIndex = nextPageIndex;
            this.AllowPageChange = allowPageChange;
        }
    }
}
