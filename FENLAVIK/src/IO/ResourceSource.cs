using DradaZa;
using System.IO;

namespace FENLAVIK.IO
{
    /// <summary>
    /// A resource embedded in the DradaZa assembly, named by its path ("Layouts/X.melayout"). A
    /// path that names a file on disk is read from the disk instead.
    /// </summary>
    public class ResourceSource : ISource
    {
        public string Path { get; }

        public string Name => System.IO.Path.GetFileName(Path.Replace('\\', '/'));

        public string NameWithoutExtension => System.IO.Path.GetFileNameWithoutExtension(Name);

        public ResourceSource(string path)
        {
            Path = path;
        }

        public Stream Open()
        {
            if (File.Exists(Path))
            {
                return File.OpenRead(Path);
            }
            return ResourceHelper.GetEmbeddedResourceAsStream(Path)
                ?? throw new FileNotFoundException("No embedded resource " + Path, Path);
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
