/*
 * Copies resource files from a base URI into a local folder and registers each stored file in a
 * folder index. Download accepts only items of type T, calls DownloadFileInfo and adds the entry
 * to LocalFolder only when the copy reports success. DownloadFileInfo builds the source path by
 * joining with "/" and the destination with the OS path. It refuses any destination that resolves
 * outside DstPath, then streams the connection into the file with the shared cancellation token.
 * While a copy runs, connection progress is turned into a percentage for the view.
 */
using FENLAVIK.Net;
using FENLAVIK.UI.Views.Help.Resources;
using FENLAVIK.UI.Views.TreeView;
using FENLAVIK.Util.Config;
using FENLAVIK.Util.Log;
using FENLAVIK.Xml.Model.Net.Resources;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace FENLAVIK.UI.Controllers.Help.Resources
{
    public class ResourceDownloadController<T> where T : Xml.Model.Net.Resources.FileInfo, new()
    {
        private static ILogger Logger = LogRepository.Instance["Core"];
        private CancellationToken Token { get; set; }
        private string SrcUri { get; set; }
        private string DstPath { get; set; }
        private IDownloadProgressView View { get; set; }
        private FolderInfo<T> LocalFolder { get; set; }
        public ResourceDownloadController(IDownloadProgressView view, string srcUri, string dstPath, FolderInfo<T> localDefsFolder, CancellationToken cancellationToken)
        {
           this.LocalFolder = localDefsFolder;
            View = view;
            SrcUri = srcUri;
            DstPath = dstPath;
            this.Token = cancellationToken;
        }
        private void DownloadProgress(long progress, long total)
        {
            // Progress is scaled to 0–100 by integer division, for example 512 of 2048 bytes gives
            // 25, reported against a maximum of 100.
            View?.ReportFileProgress((int)((progress * 100) / total), 100);
        }
        /// <summary>
        /// Downloads the specified file and registers it in the local folder.
        /// </summary>
        /// <param name="file">The file to download.</param>
        /// <returns>True if the file was downloaded.</returns>
        public async Task<bool> Download(Xml.Model.Net.Resources.FileInfo file)
        {
            // An item that is not a T becomes null, so the method returns false without touching
            // the disk or the folder index.
            T localFile = file as T;

            bool success = localFile != null;

            if (success)
            {
                success = await DownloadFileInfo(localFile);
            }

            if (success)
            {
                // Registration comes only after the copy completed. A canceled copy throws out of
                // DownloadFileInfo before this point, so nothing is registered.
                LocalFolder.CreateFile(localFile);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Downloads the specified file into the destination path.
        /// </summary>
        /// <param name="file">The file to download.</param>
        /// <returns>True if the file was downloaded.</returns>
        public async Task<bool> DownloadFileInfo(Xml.Model.Net.Resources.FileInfo file)
        {
            bool success = false;

            // The source joins with a forward slash, so a base "root" and AbsolutePath
            // "defs/a.xml" give "root/defs/a.xml". The destination uses the platform's separators
            // from OSPath.
            string srcPath = SrcUri+"/"+file.AbsolutePath;
            string dstPath = Path.Combine(DstPath, file.OSPath);

            // The containment check runs before any directory is created, so a file path such as
            // "../x" is refused without writing anything.
            if (!IsInsideFolder(DstPath, dstPath))
            {
                Logger.LogError("ResourcesController:Download: File path is outside of the resources folder " + dstPath);
                return false;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(dstPath));

            using (Connection conn = new Connection(srcPath))
            {
                try
                {
                    conn.ProgressChanged += DownloadProgress;

                    // CreateDirectory returns a DirectoryInfo, and its Exists value decides
                    // whether the file is written at all.
                    if (Directory.CreateDirectory(Path.GetDirectoryName(dstPath)).Exists)
                    {
                        // File.Create truncates an existing file, so downloading again replaces
                        // the earlier copy.
                        using (var stream = File.Create(dstPath))
                        {
                            await conn.CopyToAsync(stream, Token);
                        }

                        success = true;
                    }
                    else
                    {
                        Logger.LogError("ResourcesController:Download: Error crating folder structure for file " + dstPath);
                    }
                }
                finally
                {
                    // The handler is removed in finally, so the view stops getting progress from
                    // this connection even when the copy throws or is canceled.
                    conn.ProgressChanged -= DownloadProgress;
                }
            }
            return success;
        }
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // An empty base stands for the current directory. Both paths are made absolute so ".."
            // segments are resolved before comparing.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                // The trailing separator stops a sibling from matching by prefix. For example,
                // base "C:\res" becomes "C:\res\", so "C:\res2\a.xml" fails the check while
                // "C:\res\a.xml" passes.
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? Path.Combine(".", path) : path);
            // The comparison ignores case.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
