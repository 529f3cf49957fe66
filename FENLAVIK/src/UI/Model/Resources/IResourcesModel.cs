/*
 * Contract for a resource tree model that tracks three groups of files: DEFs, calibrations and
 * layouts. Each group is held in three places: assembly, local and remote. Local groups can be
 * saved, and remote groups can be loaded either blocking or as Tasks. Paths can be converted
 * between OS form and resource form. Search text and property change notification come from the
 * inherited tree view model.
 */
using FENLAVIK.IO;
using FENLAVIK.UI.Model.TreeView;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Net.Resources;
using System;
using System.Threading.Tasks;

namespace FENLAVIK.UI.Model.Resources
{
    public interface IResourcesModel : ITreeViewModel, INotifyPropertyValueChanged
    {
        // URIs
        Uri RootUri { get; }
        /// <summary>
        /// Each file group has its own base URI next to the root URI.
        /// </summary>
        Uri DefsUri { get; }
        Uri LayoutsUri { get; }
        Uri CalibrationsUri { get; }

        // DEFs
        FolderInfo<DEFFileInfo> AssemblyDefs { get; }
        FolderInfo<DEFFileInfo> LocalDefs { get; }
        FolderInfo<DEFFileInfo> RemoteDefs { get; }
        
        // Calibrations
        FolderInfo<DEFFileInfo> AssemblyCalibrations { get; }
        /// <summary>
        /// Calibrations use the same DEFFileInfo entries as DEFs, while layouts use plain FileInfo.
        /// </summary>
        FolderInfo<DEFFileInfo> LocalCalibrations { get; }
        FolderInfo<DEFFileInfo> RemoteCalibrations { get; }

        // Layouts
        FolderInfo<FileInfo> AssemblyLayouts { get; }
        FolderInfo<FileInfo> LocalLayouts { get; }
        FolderInfo<FileInfo> RemoteLayouts { get; }

        // Local
        void SaveLocalDefs();
        void SaveLocalCalibrations();
        void SaveLocalLayouts();

        // Remote
        FolderInfo<DEFFileInfo> LoadRemoteDefs();
        FolderInfo<DEFFileInfo> LoadRemoteCalibrations();
        FolderInfo<FileInfo> LoadRemoteLayouts();

        // Remote Async
        Task<FolderInfo<DEFFileInfo>> LoadRemoteDefsAsync();
        Task<FolderInfo<DEFFileInfo>> LoadRemoteCalibrationsAsync();
        Task<FolderInfo<FileInfo>> LoadRemoteLayoutsAsync();

        /// <summary>
        /// ToResourcePath and ToOsPath convert in opposite directions between operating system
        /// paths and resource paths.
        /// </summary>
        string ToResourcePath(string osPath);
        string ToOsPath(string resourcePath);

        /// <summary>
        /// Takes an OS path rather than a resource path and returns the matching layout as an
        /// ISource.
        /// </summary>
        ISource FindLayoutByPath(string osPath);
    }
}
