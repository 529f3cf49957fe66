/*
 * Keeps an object deserialized from a watched XML file in Content. Each stream passed to
 * OnFileStream is parsed into Content, and deleting the file clears it.
 */
using System;
using System.IO;
using System.Threading;
using FENLAVIK.Util.Log;
using FENLAVIK.Util.Xml;

namespace FENLAVIK.Util.IO {
    public class XmlFileWatcher<T> : FileWatcher where T : class {
        private static ILogger Logger = LogRepository.Instance["Core"];
        private T content;
        public T Content {
            get { return content; }
            protected set { SetProperty(ref content, value, "Content"); }
        }
        public XmlFileWatcher(string path)
            : base(path) {
        }

        public override void OnFileStream(Stream stream, CancellationToken cancellationToken) {
            Logger.LogVerbose("XmlFileWatcher:OnFileStream:Output file " + FilePath + " ready.");
            try {
                Content = XmlHelper.CreateObjectFromStream<T>(stream);
            }
            catch (Exception e) {
                Logger.LogError("XmlFileWatcher:OnFileStream: Error processing stream. " + e.ToString() + ".");
                // On a parse failure Content becomes null rather than keeping the previous object.
                Content = null;
            }
        }

        protected override void OnDeleted(object source, FileSystemEventArgs e) {
            // The base handler runs first, then Content is cleared so it does not outlive the
            // deleted file.
            base.OnDeleted(source, e);
            Content = null;
        }
    }
}
