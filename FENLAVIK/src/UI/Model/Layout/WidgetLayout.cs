using FENLAVIK.IO;
using FENLAVIK.Util.Xml;
using FENLAVIK.Xml.Layout;
using System.IO;

namespace FENLAVIK.UI.Model.Layout
{
    /// <summary>
    /// A widget layout (.melayout): read from the user's file when it exists, otherwise from its
    /// source (the built-in layout), and saved to the user's file. Any change to the layout makes
    /// it dirty until it is saved.
    /// </summary>
    public class WidgetLayout
    {
        private readonly FileSource file;

        public Xml.Model.Layout.V2.Layout Layout { get; }

        public string Path => file.Path;

        public bool PathExists => file.Exists;

        public bool IsDirty { get; private set; }

        public WidgetLayout(ISource source, FileSource file)
        {
            this.file = file;
            using (var stream = file.Exists ? file.Open() : source.Open())
            {
                Layout = LayoutHelper.LoadLayoutV2(stream);
            }
            Layout.PropertyChanged += (sender, e) => IsDirty = true;
        }

        public void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            XmlHelper.CreateXML(Layout, Path);
            IsDirty = false;
        }

        public override string ToString()
        {
            return System.IO.Path.GetFileNameWithoutExtension(Path);
        }
    }
}
