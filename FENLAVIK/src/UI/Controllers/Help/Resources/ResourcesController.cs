/*
 * Runs a three-page resource wizard: pick a category, pick files from a remote tree, then download
 * them. Next on the category page loads the chosen category's remote listing through the model,
 * fetching it only while none is cached. It can trim the listing to files newer than the local and
 * bundled copies, then rebuilds the tree and collects every file node in FileNodes. Next on the
 * resources page downloads the checked nodes through ResourceDownloadController and saves the
 * matching local index. One CancellationTokenSource per download batch is shared by Cancel, Back,
 * Finish and view disposal, and IsDownloading tells Back and Finish whether to ask first.
 */
using FENLAVIK.Net;
using FENLAVIK.UI.Controllers.TreeView;
using FENLAVIK.UI.Model.Resources;
using FENLAVIK.UI.Views.Help.Resources;
using FENLAVIK.UI.Views.TreeView;
using FENLAVIK.Util.Log;
using FENLAVIK.Xml.Model.Net.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FENLAVIK.UI.Controllers.Help.Resources
{
    public class ResourcesController
    {
        private static ILogger Logger = LogRepository.Instance["Core"];
        /// <summary>
        /// Page indexes are compared with View.CurrentPageIndex and with the page event's index.
        /// The downloads page and any page after it count as the place where a batch may be
        /// running.
        /// </summary>
        public static readonly int CATEGORY_PAGE = 0;
        public static readonly int RESOURCES_PAGE = 1;
        public static readonly int DOWNLOADS_PAGE = 2;
        public enum Category { None, Defs, Layouts, Calibrations }
        public IResourcesView View { get; private set; }
        public IResourcesModel Model { get; private set; }
        private ResourceCategory SelectedCategory { get; set; }

        private ResourceCategory Defs { get; set; }
        private ResourceCategory Layouts { get; set; }
        private ResourceCategory Calibrations { get; set; }

        /// <summary>
        /// All three are rebuilt by each LoadResources call. FileNodes is the only source
        /// DownloadFiles reads when collecting checked files.
        /// </summary>
        private ITreeNode<IFolderInfo<FileInfo>> RootNode;
        private List<ITreeNode<IFolderInfo<FileInfo>>> FolderNodes = new List<ITreeNode<IFolderInfo<FileInfo>>>();
        private List<ITreeNode<FileInfo>> FileNodes = new List<ITreeNode<FileInfo>>();

        /// <summary>
        /// Replaced for each download batch and null before the first one, which is why every
        /// cancel goes through a null-conditional call.
        /// </summary>
        private CancellationTokenSource DownloadTaskCancellation;
        private TreeViewController TreeViewController { get; set; }
        public ResourcesController(IResourcesView view, IResourcesModel model, Category category)
        {
            this.View = view;
            this.Model = model;

            Defs = new ResourceCategory("DEFs", Model.DefsUri.AbsoluteUri);
            Layouts = new ResourceCategory("Layouts", Model.LayoutsUri.AbsoluteUri);
            Calibrations = new ResourceCategory("Calibrations", Model.CalibrationsUri.AbsoluteUri);

            // The view is given these two categories in this order.
            View.SetCategories(new ResourceCategory[] { Defs, Calibrations });

            View.Next += View_Next;
            View.Back += View_Back;
            View.Cancel += View_Cancel;
            View.Finish += View_Finish;
            View.NewerVersionsChecked += View_NewerVersions;
            View.Disposed += View_Disposed;

            TreeViewController = new TreeViewController(View, Model);

            // A preset category is selected and the view is asked to leave the category page. None
            // or Layouts leaves the wizard on its first page.
            if (category == Category.Defs)
            {
                SelectDefs();
            }
            else if (category == Category.Calibrations)
            {
                SelectCalibrations();
            }
        }

        /// <summary>
        /// Selects the DEFs category and goes to the next page.
        /// </summary>
        protected void SelectDefs()
        {
            // The page check makes this do nothing once the wizard has moved past the category
            // page.
            if (View.CurrentPageIndex == CATEGORY_PAGE)
            {
                View.SetSelectedCategory(Defs);
                View.NextPage();
            }
        }

        /// <summary>
        /// Selects the Calibrations category and goes to the next page.
        /// </summary>
        protected void SelectCalibrations()
        {
            if (View.CurrentPageIndex == CATEGORY_PAGE)
            {
                View.SetSelectedCategory(Calibrations);
                View.NextPage();
            }
        }
        protected void Search(string text)
        {
            // The same text is set on the view and on the model, so both hold one search string.
            View.SearchText = text;
            Model.SearchText = text;
        }
        private async void View_NewerVersions(object sender, bool e)
        {
            // Toggling the newer-versions option reloads with the cached remote listing when one
            // exists. Only the filtering and the tree are rebuilt, without a new fetch.
            await LoadResources(new ResourcesViewPageEvent(View.CurrentPageIndex));
        }
        private void View_Disposed(object sender, EventArgs e)
        {
            // Closing the form while on the downloads page cancels any running batch. Earlier
            // pages start no downloads, so they have nothing to cancel.
            if(View.CurrentPageIndex >= DOWNLOADS_PAGE)
            {
                DownloadTaskCancellation?.Cancel();
            }
        }

        private void View_Cancel(object sender, EventArgs e)
        {
            if (View.CurrentPageIndex >= DOWNLOADS_PAGE)
            {
                DownloadTaskCancellation?.Cancel();
            }
            View.CloseForm();
        }

        private void View_Finish(object sender, EventArgs e)
        {
            // During a download the form closes only if the user agrees to cancel. Answering no
            // leaves both the form and the download running.
            if (IsDownloading)
            {
                if (DialogResult.Yes == View.ShowQuestionWithWarning("Download is in progress. Cancel download and finish?", "Download in progress"))
                {
                    DownloadTaskCancellation?.Cancel();
                    View.CloseForm();
                }
            }
            else
            {
                View.CloseForm();
            }           
        }

        private void View_Back(object sender, IResourcesViewPageEvent e)
        {
            // Back only steps in while downloading. Otherwise the event's AllowPageChange is left
            // as it arrived.
            if (IsDownloading)
            {
                if (DialogResult.Yes == View.ShowQuestionWithWarning("Download is in progress. Cancel download and go back?", "Download in progress"))
                {
                    DownloadTaskCancellation?.Cancel();
                    e.AllowPageChange = true;
                }
                else
                {
                    e.AllowPageChange = false;
                }
            }
        }

        /// <summary>
        /// Set only around DownloadFiles in View_Next and read by Back and Finish to decide whether
        /// to ask before leaving.
        /// </summary>
        private bool IsDownloading { get; set; } = false;
        private async void View_Next(object sender, IResourcesViewPageEvent e)
        {
            // Next from the category page builds the tree, Next from the resources page downloads,
            // and Next from any later page closes the form.
            if (e.CurrentPageIndex == CATEGORY_PAGE)
            {
             await LoadResources(e);
            }
            else if (e.CurrentPageIndex == RESOURCES_PAGE)
            {
                try
                {
                    // The finally block clears the flag even if DownloadFiles throws, so Back and
                    // Finish stop asking afterwards.
                    IsDownloading = true;
                    await DownloadFiles(e);
                }
                finally
                {
                    IsDownloading = false;
                }
            }
            else
            {
                View.CloseForm();
            }
        }
        /// <summary>
        /// Walks the folder depth first. Each folder's files are added before its subfolders, and
        /// each subfolder gets its own Expand All entry and its children through recursion. Casting
        /// to the FileInfo node types lets one pair of lists hold nodes of any T.
        /// </summary>
        private void AddFolderChildren<T>(ITreeNode<IFolderInfo<T>> folderNode) where T : Xml.Model.Net.Resources.FileInfo, new()
        {
            // A null file or folder listing is treated as empty.
            if (folderNode.Data.ListFiles(false) != null)
            {
                foreach (var file in folderNode.Data.ListFiles(false))
                {
                    this.FileNodes.Add((ITreeNode<FileInfo>)folderNode.AddNode(file, file.Name));
                }
            }
            if (folderNode.Data.ListFolders() != null)
            {
                foreach (var folder in folderNode.Data.ListFolders())
                {
                   var node = folderNode.AddNode(folder, folder.Name);
                    node.AddContextMenu("Expand All", (sender, e) => { node.ExpandAll(); });
                    this.FolderNodes.Add((ITreeNode<IFolderInfo<FileInfo>>)node);
                    AddFolderChildren(node);
                }
            }
        }
       
        private async Task LoadResources(IResourcesViewPageEvent ev)
        {
            // Each load starts from empty node lists, so DownloadFiles only sees nodes built by
            // this call.
            RootNode = null;
            FolderNodes.Clear();
            FileNodes.Clear();


            SelectedCategory = View.SelectedCategory;
            if (SelectedCategory != null)
            {
                if (SelectedCategory == Defs)
                {
                    // The remote DEF listing is fetched only while the model has none. A fetch
                    // error is logged and shown, RemoteDefs stays null, the tree is not rebuilt,
                    // and the next Next tries the fetch again.
                    if (Model.RemoteDefs == null)
                    {
                        try
                        {
                            await Model.LoadRemoteDefsAsync();
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError("ResourcesController:View_Next:" + ex.ToString());
                            View.ShowError("There was an error while fetching the data from the server. Please retry.", "Error");
                        }
                    }
                    if (Model.RemoteDefs != null)
                    {
                        FolderInfo<DEFFileInfo> filteredFiles = null;

                        //If only newer versions were chosen, the filtering is done here so the full tree is not traversed twice
                        if (View.NewerVersions)
                        {
                            // The result of the first call is filtered again against the assembly
                            // set, so a file has to pass both comparisons to stay.
                            filteredFiles = Model.RemoteDefs.KeepOnlyNewerFiles(Model.LocalDefs);
                            filteredFiles = filteredFiles.KeepOnlyNewerFiles(Model.AssemblyDefs);
                        }
                        else //If not, filtering is applied in the TreeViewController
                        {
                            filteredFiles = Model.RemoteDefs;
                        }
                       

                        // The rebuild is wrapped in BeginUpdate/EndUpdate. Filter runs only after
                        // every node exists, so the current search covers the whole tree before it
                        // is expanded.
                        View.BeginUpdate();
                        View.ClearNodes();
                        this.RootNode = View.AddNode(filteredFiles, "DEFs");
                        this.RootNode.AddContextMenu("Expand All", (sender, e) => { RootNode.ExpandAll(); });
                        this.AddFolderChildren(RootNode);
                        TreeViewController.TreeViewView.Filter();
                        this.RootNode.ExpandAll();
                        View.EndUpdate();
                    }
                }
                else
                {
                    // Calibrations follow the same fetch, optional filter and rebuild steps as
                    // DEFs, with the calibration listings and a "Calibrations" root.
                    if (Model.RemoteCalibrations == null)
                    {
                        try
                        {
                            await Model.LoadRemoteCalibrationsAsync();
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError("ResourcesController:View_Next:" + ex.ToString());
                            View.ShowError("There was an error while fetching the data from the server. Please retry.", "Error");
                        }
                    }
                    if (Model.RemoteCalibrations != null)
                    {
                        FolderInfo<DEFFileInfo> filteredFiles = null;

                        //If only newer versions were chosen, the filtering is done here so the full tree is not traversed twice
                        if (View.NewerVersions)
                        {
                            filteredFiles = Model.RemoteCalibrations.KeepOnlyNewerFiles(Model.LocalCalibrations);
                            filteredFiles = filteredFiles.KeepOnlyNewerFiles(Model.AssemblyCalibrations);
                        }
                        else //If not, filtering is applied in the TreeViewController
                        {
                            filteredFiles = Model.RemoteCalibrations;
                        }

                        View.BeginUpdate();
                        View.ClearNodes();
                        this.RootNode = View.AddNode(filteredFiles, "Calibrations");
                        this.RootNode.AddContextMenu("Expand All", (sender, e) => { RootNode.ExpandAll(); });
                        this.AddFolderChildren(RootNode);
                        TreeViewController.TreeViewView.Filter();
                        this.RootNode.ExpandAll();
                        View.EndUpdate();
                    }

                }
            }
            else
            {
                // Without a category, the page change is blocked and the user is asked to pick
                // one.
                ev.AllowPageChange = false;
                View.ShowInformation("Please select an option.", "Select");
            }
        }

        private async Task DownloadFiles(IResourcesViewPageEvent e)
        {
            // Any earlier batch is canceled before its source is replaced, so an older run still
            // holding the previous token stops.
            DownloadTaskCancellation?.Cancel();
            DownloadTaskCancellation = new CancellationTokenSource();

            

            List<Xml.Model.Net.Resources.FileInfo> files = new List<Xml.Model.Net.Resources.FileInfo>();
            // Only checked file nodes from the most recent load are collected, in the order they
            // were added to the tree.
            foreach (var node in FileNodes)
            {
                if (node.Checked)
                {
                    files.Add(node.Data);
                }
            }
            if (files.Count == 0)
            {
                // An empty selection keeps the wizard on the resources page.
                e.AllowPageChange = false;
                View.ShowInformation("Please select at least 1 file to download.", "Select file");
            }
            else
            {
                // Both progress bars start at 0 of 1 before the first file.
                View.ReportTotalProgress(0, 1);
                View.ReportFileProgress(0, 1);

                try
                {
                    if (SelectedCategory == Defs)
                    {
                        // Every file is stored under RESOURCES_FOLDER_PATH at its own OS path,
                        // fetched relative to the root URI, and registered in LocalDefs. Selected
                        // items that are not DEFFileInfo are skipped and do not advance the total
                        // count.
                        var downloader = new ResourceDownloadController<DEFFileInfo>(View, Model.RootUri.AbsoluteUri, Util.Config.Defaults.RESOURCES_FOLDER_PATH, Model.LocalDefs, DownloadTaskCancellation.Token);
                        int i = 0;
                        foreach (var file in files)
                        {
                            if (file is DEFFileInfo def)
                            {
                                // Download's result is not checked, so the total count advances
                                // whether or not the file was stored.
                                await downloader.Download(def);
                                View.ReportTotalProgress(++i, files.Count);
                            }
                        }

                        // The index is saved only after the loop ends. A cancel or an error raised
                        // during the loop jumps to the catch blocks and skips this save.
                        Model.SaveLocalDefs();
                    }
                    else
                    {
                        var downloader = new ResourceDownloadController<DEFFileInfo>(View, Model.RootUri.AbsoluteUri, Util.Config.Defaults.RESOURCES_FOLDER_PATH, Model.LocalCalibrations, DownloadTaskCancellation.Token);
                        int i = 0;
                        foreach (var file in files)
                        {
                            // Every collected file is handed over unchanged. Download itself
                            // returns false for items that are not DEFFileInfo.
                            await downloader.Download(file);
                            View.ReportTotalProgress(++i, files.Count);
                        }
                        Model.SaveLocalCalibrations();
                    }
                }
                catch(OperationCanceledException)
                {
                    Logger.LogError("ResourcesController:DownloadFiles: Download Canceled");
                }
                catch (Exception ex)
                {
                    Logger.LogError("ResourcesController:DownloadFiles:" + ex.ToString());
                    View.ShowError("An error has occurred while downloading files", "Error");
                }
            }
        }
    }
}
