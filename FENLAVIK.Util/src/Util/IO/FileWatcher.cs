/*
 * Watches one file on disk and hands its contents, as a read-only stream, to a subclass's
 * OnFileStream whenever Load is called or the file is created, changed or renamed into place. The
 * constructor sets up a FileSystemWatcher on the file's directory, filtered to the file's name,
 * and its event handlers route matching events to StartProcessingFile. Each start cancels the
 * previous processing run and launches a background task that calls ProcessFile with a token
 * linked to both the per-run source and the object-wide source, so either a newer event or Dispose
 * can stop it. ProcessFile retries the open every 500 ms while the file is locked.
 */
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Log;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace FENLAVIK.Util.IO
{
#pragma warning disable CS1591

    public abstract class FileWatcher : BindableBase, IDisposable
    {
        private static readonly ILogger Logger = LogRepository.Instance["Core"];

        public string FilePath { get; private set; }
        public string FileName { get; private set; }
        public string Directory { get; private set; }

        protected FileSystemWatcher Watcher { get; private set; }
        /// <summary>
        /// Object-wide source, cancelled only in Dispose; its token is linked into every processing
        /// run.
        /// </summary>
        protected CancellationTokenSource CancellationTokenSource { get; set; }
        /// <summary>
        /// Source for the most recent processing run only; it is replaced on each start after the
        /// old one has been cancelled.
        /// </summary>
        protected CancellationTokenSource ProcessFileCancellationTokenSource { get; set; }

        /// <summary>
        /// To detect redundant calls
        /// </summary>
        private bool disposedValue = false;

        public FileWatcher(string path)
        {
            this.FilePath = path;
            this.FileName = System.IO.Path.GetFileName(path);
            this.Directory = System.IO.Path.GetDirectoryName(path);
            this.CancellationTokenSource = new CancellationTokenSource();

            // The watcher covers the whole directory, but Filter narrows its events to this one
            // file name.
            Watcher = new FileSystemWatcher(Directory);
            Watcher.Filter = FileName;
            // LastWrite raises Changed on content writes, and FileName raises Created, Deleted and
            // Renamed.
            Watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;

            Watcher.Changed += new FileSystemEventHandler(OnChanged);
            Watcher.Created += new FileSystemEventHandler(OnCreated);
            Watcher.Deleted += new FileSystemEventHandler(OnDeleted);
            Watcher.Renamed += new RenamedEventHandler(OnRenamed);
            // Events start flowing here, from the base constructor, so a handler may run before a
            // subclass constructor has finished.
            Watcher.EnableRaisingEvents = true;
        }


        #region File Watchers

        /// <summary>
        /// Processes the file once without waiting for an event, and returns at once because the
        /// work runs on a background task.
        /// </summary>
        public void Load()
        {
            try
            {
                StartProcessingFile(FilePath);
            }
            catch (Exception e)
            {
                Logger.LogVerbose($" Error processing file [{FilePath}] {e.ToString()}");
            }
        }
        private void StartProcessingFile(string file)
        {
            try
            {
                // Make sure the cancellation source is cleared out
                if (ProcessFileCancellationTokenSource != null)
                {
                    // Cancelling lets an earlier run that is still retrying a locked file stop at
                    // its next check, so a burst of events ends up with only the latest run
                    // reading the file.
                    ProcessFileCancellationTokenSource?.Cancel();
                }

                var cancel = new CancellationTokenSource();
                // The linked token is cancelled when either the per-run source or the object-wide
                // source is cancelled.
                var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancel.Token, CancellationTokenSource.Token);
                ProcessFileCancellationTokenSource = cancel;

                // Nothing awaits this task, so its failures are logged inside it instead of being
                // observed by a caller.
                var task = new Task(async () =>
                {
                    try
                    {
                        await ProcessFile(file, cancellationTokenSource.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        // Nothing to do, getting rid of the task, ignore...
                    }
                    catch (Exception e)
                    {
                        Logger.LogError($"FileWatcher:StartProcessingFile: {e.ToString()}.");
                    }
                }, TaskCreationOptions.LongRunning);

                task.Start();
            }
            catch (ObjectDisposedException e)
            {
                // Ignore, it means we are exiting, so the watcher was already disposed before being cancelled
            }
            catch (OperationCanceledException e)
            {
                // Ignore, it means we are exiting, and the watcher waas cancelled while creating the task
            }
        }

        // This method is called when a file is changed, created or renamed on disk
        // It will retry until the file is available.
        private async Task ProcessFile(string filePath, CancellationToken cancellationToken)
        {

            Logger.LogVerbose(string.Format("Start processing file {0}.", filePath));

            // A missing file, or a null path from a rename away, makes File.Exists return false,
            // so the call ends without reading.
            if (File.Exists(filePath))
            {
                var waiting = true;
                while (waiting)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    try
                    {

                        // The open throws IOException while another process holds the file with an
                        // incompatible share mode, and the loop then retries.
                        using (Stream stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
                        {

                            cancellationToken.ThrowIfCancellationRequested();

                            try
                            {
                                OnFileStream(stream, cancellationToken);
                            }
                            finally
                            {
                                // Cleared in finally so that one successful open ends the loop
                                // even if OnFileStream throws. An IOException from OnFileStream is
                                // then logged as not ready but is not retried.
                                waiting = false;

                                cancellationToken.ThrowIfCancellationRequested();
                            }
                        }
                    }
                    catch (FileNotFoundException fnfe)
                    {
                        // FileNotFoundException derives from IOException, so this handler must
                        // come first. The file has vanished, so the loop stops instead of
                        // retrying.
                        Logger.LogVerbose(string.Format("Output file {0} not found ({1})", filePath, fnfe.Message));
                        waiting = false;
                    }
                    catch (IOException ioe)
                    {
                        Logger.LogVerbose(string.Format("Output file {0} not yet ready ({1})", filePath, ioe.Message));
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        Logger.LogVerbose(string.Format("Output file {0} not yet ready ({1})", filePath, e.Message));
                    }
                    catch (OperationCanceledException e)
                    {
                        // Propagate to the next handler
                        throw;
                    }
                    catch (Exception e)
                    {
                        Logger.LogError($"FileWatcher:ProcessFile: {e.ToString()}.");
                        waiting = false;
                    }

                    // The delay also runs after a success, so the loop exits about 500 ms after
                    // the read. For example, if the file is locked for 1.2 s, the opens at about
                    // 0, 500 and 1000 ms fail and the one at 1500 ms succeeds.
                    await Task.Delay(500, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Called on the background task with the open stream, which is disposed once this returns,
        /// so an implementation must not keep it.
        /// </summary>
        public abstract void OnFileStream(System.IO.Stream stream, CancellationToken cancellationToken);

        /// <summary>
        /// Used only for log text. It returns "?" when the length can't be read because of an
        /// IOException, which includes a file that is already gone.
        /// </summary>
        private static string GetLengthText(string path)
        {
            try
            {
                return new FileInfo(path).Length.ToString();
            }
            catch (IOException)
            {
                return "?";
            }
        }

        protected virtual void OnDeleted(object source, FileSystemEventArgs e)
        {
            Logger.LogVerbose($"File Deleted: {e.FullPath} {e.ChangeType}");
        }

        protected virtual void OnChanged(object source, FileSystemEventArgs e)
        {
            Logger.LogVerbose($"File Changed: {e.FullPath} {e.ChangeType}  {GetLengthText(e.FullPath)}");

            // The name is compared case-insensitively with the current culture before a run is
            // started.
            if (Path.GetFileName(e.FullPath).Equals(FileName, StringComparison.CurrentCultureIgnoreCase))
            {
                StartProcessingFile(e.FullPath);
            }
        }

        protected void OnCreated(object source, FileSystemEventArgs e)
        {
            Logger.LogVerbose($"File Created: {e.FullPath} {e.ChangeType} {GetLengthText(e.FullPath)}");

            if (Path.GetFileName(e.FullPath).Equals(FileName, StringComparison.CurrentCultureIgnoreCase))
            {
                StartProcessingFile(e.FullPath);
            }
        }

        protected virtual void OnRenamed(object source, RenamedEventArgs e)
        {
            // Specify what is done when a file is renamed.
            Logger.LogVerbose("File renamed: " + e.OldFullPath + " renamed to " + e.FullPath);

            if (Path.GetFileName(e.FullPath).Equals(FileName, StringComparison.CurrentCultureIgnoreCase))
            {
                StartProcessingFile(e.FullPath);
            }
            else if (Path.GetFileName(e.OldFullPath).Equals(FileName, StringComparison.CurrentCultureIgnoreCase))
            {
                // When the watched file is renamed away, passing null cancels any pending run, and
                // the new run reads nothing.
                StartProcessingFile(null);
            }
        }
        #endregion

        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Makes a second Dispose call do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Stop the watcher
                    Watcher.EnableRaisingEvents = false;
                    // Delegates compare equal by target and method, so these new instances remove
                    // the handlers added in the constructor.
                    Watcher.Changed -= new FileSystemEventHandler(OnChanged);
                    Watcher.Created -= new FileSystemEventHandler(OnCreated);
                    Watcher.Deleted -= new FileSystemEventHandler(OnDeleted);
                    Watcher.Renamed -= new RenamedEventHandler(OnRenamed);
                    Watcher.Dispose();
                    Watcher = null;

                    // Cancels the current run before its source is disposed, so a task still
                    // waiting on the file stops at its next check.
                    ProcessFileCancellationTokenSource?.Cancel();
                    ProcessFileCancellationTokenSource?.Dispose();
                    ProcessFileCancellationTokenSource = null;

                    // Cancelling the object-wide source cancels every linked run token, including
                    // runs whose own source has already been replaced.
                    CancellationTokenSource.Cancel();
                    CancellationTokenSource.Dispose();
                    CancellationTokenSource = null;
                }

                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
    }
#pragma warning restore CS1591
}
