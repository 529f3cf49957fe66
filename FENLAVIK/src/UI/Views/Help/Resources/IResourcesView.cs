using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Views.TreeView;
using System;

namespace FENLAVIK.UI.Views.Help.Resources
{
    /// <summary>
    /// Paged resource update wizard that also acts as its own message box and progress view.
    /// </summary>
    public interface IResourcesView : ITreeViewView, IMessageBoxDialog, IDownloadProgressView
    {
        /// <summary>
        /// Handlers can set AllowPageChange to false to block the move, or change NextPageIndex to
        /// go to another page.
        /// </summary>
        event EventHandler<IResourcesViewPageEvent> Next;
        event EventHandler<IResourcesViewPageEvent> Back;
        event EventHandler Finish;
        event EventHandler Cancel;
        event EventHandler Load;
        /// <summary>
        /// Carries the new state of the newer versions check box, which NewerVersions also exposes.
        /// </summary>
        event EventHandler<bool> NewerVersionsChecked;

        bool NewerVersions { get; }

        int CurrentPageIndex { get; }

        ResourceCategory SelectedCategory { get; }

        void SetCategories(ResourceCategory[] categories);

        void SetSelectedCategory(ResourceCategory category);

        /// <summary>
        /// Removes the page at index from the wizard.
        /// </summary>
        void RemovePage(int index);

        /// <summary>
        /// Reports progress of the resource update process. It should show
        /// individual progress by calling the <see cref="IDownloadProgressView.ReportFileProgress(int, int)"/>
        ///  function.
        /// </summary>
        /// <param name="progress">Current progress</param>
        /// <param name="total">Total progress</param>
        void ReportTotalProgress(int progress, int total);

        void NextPage();

        void CloseForm();
    }

    /// <summary>
    /// Event data for page navigation. The handler decides whether the change happens and which
    /// page comes next.
    /// </summary>
    public interface IResourcesViewPageEvent
    {
        bool AllowPageChange { get; set; }
        int CurrentPageIndex { get; }
        int NextPageIndex { get; set; }
    }
}
