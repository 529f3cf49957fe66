using System.IO;

namespace FENLAVIK.IO
{
    /// <summary>
    /// A folder on disk in which files are created.
    /// </summary>
    public class FolderSource
    {
        public string Path { get; }

        public FolderSource(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The file name in this folder; the folder is created if needed.
        /// </summary>
        public FileSource CreateFile(string name)
        {
            Directory.CreateDirectory(Path);
            return new FileSource(System.IO.Path.Combine(Path, name));
        }
    }
}
