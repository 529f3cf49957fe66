using System.IO;

namespace FENLAVIK.IO
{
    /// <summary>
    /// A file on disk. Open reads an existing file, or creates the file when it does not exist yet.
    /// </summary>
    public class FileSource : ISource
    {
        public string Path { get; }

        public string Name => System.IO.Path.GetFileName(Path);

        public string NameWithoutExtension => System.IO.Path.GetFileNameWithoutExtension(Path);

        public bool Exists => File.Exists(Path);

        public FileSource(string path)
        {
            Path = path;
        }

        public Stream Open()
        {
            if (Exists)
            {
                return new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            return new FileStream(Path, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read);
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
