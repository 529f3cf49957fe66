using FENLAVIK.UI.Model.Resources;
using FENLAVIK.UI.Views.Basemaps;
using FENLAVIK.UI.Views.TreeView;
using FENLAVIK.IO;
using FENLAVIK.Util.Log;
using FENLAVIK.Xml.Model.Net.Resources;
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Controllers.Basemaps
{
    /// <summary>
    /// Manages the load basemap operation
    /// </summary>
    public class LoadBasemapController
    {
        /// <summary>
        /// Gets or sets the Load basemap view.
        /// </summary>
        /// <value>
        /// The view.
        /// </value>
        private ILoadBasemapView View { get; set; }

        /// <summary>
        /// Gets or sets current object Resources Model.
        /// </summary>
        /// <value>
        /// The Resources model.
        /// </value>
        private FENLAVIK.UI.Model.Resources.IResourcesModel Model { get; set; }

        /// <summary>
        /// Gets the application model.
        /// </summary>
        /// <value>
        /// Main application model.
        /// </value>
        private FENLAVIK.UI.Model.Main.IApplicationModel ApplicationModel { get; }

        /// <summary>
        /// Root node to manage basemaps
        /// </summary>
        private ITreeNode<IFolderInfo<DEFFileInfo>> RootNode;

        /// <summary>
        /// Gets or sets the tree view controller.
        /// </summary>
        /// <value>
        /// The tree view controller.
        /// </value>
        private TreeView.DEFTreeViewController TreeViewController { get; set; }

        /// <summary>
        /// The folder nodes list
        /// </summary>
        private List<ITreeNode<Xml.Model.Net.Resources.IFolderInfo<DEFFileInfo>>> FolderNodes = new List<ITreeNode<IFolderInfo<DEFFileInfo>>>();

        /// <summary>
        /// The file nodes list
        /// </summary>
        private List<ITreeNode<DEFFileInfo>> FileNodes = new List<ITreeNode<DEFFileInfo>>();

        /// <summary>
        /// Logger Instance
        /// </summary>
        private static ILogger Logger = LogRepository.Instance["Core"];
        /// <summary>
        /// Creates a new instance of <see cref="LoadBasemapController"/> 
        /// </summary>
        public LoadBasemapController(ILoadBasemapView view, Model.Main.IApplicationModel applicationModel)
        {
            this.View = view;
            this.ApplicationModel = applicationModel;
            this.Model = applicationModel.ResourcesModel;

            // Only Load and Disposed are detached in View_Disposed; LoadBasemap and
            // CheckBoxChanged stay attached.
            View.Load += View_Load;
            View.LoadBasemap += View_LoadBasemap;
            View.CheckBoxChanged += View_CheckboxChanged;
            View.Disposed += View_Disposed;

            this.TreeViewController = new TreeView.DEFTreeViewController(View, this.Model);

            // ECU identity is copied only when the filter operation is allowed, which presumes
            // DeviceDataModel and its VersionInformation are usable; otherwise the compatibility
            // checkbox is disabled.
            if (applicationModel.CanPerformOperation(FENLAVIK.UI.Model.Main.AppOperation.FilterByECUInfo).IsSuccessful)
            {
                View.CompatibleBasemapsCBEnabled = true;
                this.TreeViewController.ECUDEFInfo.ProductName = applicationModel.DeviceDataModel.VersionInformation.ProductName;
                this.TreeViewController.ECUDEFInfo.ModelName = applicationModel.DeviceDataModel.VersionInformation.ModelName;
                this.TreeViewController.ECUDEFInfo.Version = applicationModel.DeviceDataModel.VersionInformation.Version;
            }
            else {
                View.CompatibleBasemapsCBEnabled = false;
            }

        }

        /// <summary>
        /// Handles the CheckBoxChanged event of the View control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void View_CheckboxChanged(object sender, EventArgs e)
        {
            this.TreeViewController.FilterDEF = View.CompatibleBasemapsCBState;
            this.TreeViewController.UpdateFilter();
        }

        /// <summary>
        /// Handles the LoadBasemap event of the View control.
        /// Loads a basemap on the device by updating the current view.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void View_LoadBasemap(object sender, EventArgs e)
        {
            // Only the first selected file is loaded. The view is closed before LoadCalibration
            // runs, so any dialogs from the load do not appear over this one.
            foreach(ITreeNode<DEFFileInfo> fileNode in this.FileNodes)
            {
                if (fileNode.IsSelected)
                {
                    View.Close();
                    this.ApplicationModel.LoadCalibration(new ResourceSource(fileNode.Data.AbsolutePath));
                    return;
                }
            }
        }

        /// <summary>
        /// Handles the Disposed event of the View control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void View_Disposed(object sender, EventArgs e)
        {
            View.Load -= View_Load;
            View.Disposed -= View_Disposed;
        }

        /// <summary>
        /// Handles the Load event of the View control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void View_Load(object sender, EventArgs e)
        {
            FolderInfo<DEFFileInfo> folderInfo = Model.AssemblyCalibrations;
            View.BeginUpdate();
            View.ClearNodes();
            // The cast exposes AddNode on the view's tree interface. A second Load would add a new
            // root while FileNodes and FolderNodes keep their old entries.
            RootNode = ((ITreeViewView)View).AddNode(folderInfo, "Base Maps");
            RootNode.AddContextMenu("Expand All", (object s, EventArgs ev) => { RootNode.ExpandAll(); });

            this.AddFolderChildren(RootNode);
            // Filtering runs after the whole folder tree has been built, inside the update block.
            this.TreeViewController.TreeViewView.Filter();
            View.EndUpdate();
        }

        /// <summary>
        /// Recursively add a folder structure to the tree view
        /// </summary>
        /// <typeparam name="T">Element type (<see cref="DEFFileInfo"/>subclass)</typeparam>
        /// <param name="folderNode">Tree node</param>
        private void AddFolderChildren<T>(ITreeNode<IFolderInfo<T>> folderNode) where T : DEFFileInfo, new()
        {
            // if has files, add files
            if (folderNode.Data.ListFiles(false) != null) {
                // A null listing means the folder has no entries of that kind and is skipped. The
                // listing is called a second time to iterate, so its two calls are assumed to
                // agree.
                foreach (T fileInfo in folderNode.Data.ListFiles(false))
                {
                    FileNodes.Add(folderNode.AddNode(fileInfo, fileInfo.Name));
                }
            }

            // if has folders, add folders
            if (folderNode.Data.ListFolders() != null)
            {
                foreach (FENLAVIK.Xml.Model.Net.Resources.IFolderInfo<T> folderInfo in folderNode.Data.ListFolders())
                {
                    var node = folderNode.AddNode(folderInfo, folderInfo.Name);
                    // node is declared inside the loop, so each closure expands its own folder.
                    node.AddContextMenu("Expand All", (object sender, EventArgs e) => { node.ExpandAll(); });
                    FolderNodes.Add(node);
                    this.AddFolderChildren(node);
                }
            }
        }
    }
}
