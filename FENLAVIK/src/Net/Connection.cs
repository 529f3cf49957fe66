/*
 * Fetches a file over FTP or HTTP(S) through WebRequest, building a fresh request for each
 * operation with the stored credentials and timeout. FTP requests get the SIZE method for length
 * lookups and RETR for downloads. GetLength and the CopyTo methods abort the request and close the
 * response when they finish. CopyTo and CopyToAsync stream the body in 4 KB chunks into a caller
 * stream and report progress through ProgressChanged when a size is known. GetStream and
 * GetStreamAsync instead keep the request and response in properties and hand the open response
 * stream to the caller.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using FENLAVIK.Util.Log;

namespace FENLAVIK.Net
{
    /// <summary>
    /// Contract with our update source files for FTP and http/s methods
    /// </summary>
    public class Connection : IDisposable
    {
        /// <summary>
        /// Receives the bytes copied so far and the total size from the length lookup.
        /// </summary>
        public delegate void ProgressEvent(long progress, long totalSize);
        private string Uri { get; set; }
        private ICredentials Credentials { get; set; }
        private static FENLAVIK.Util.Log.ILogger Logger = LogRepository.Instance["Core"];
        private int Timeout { get; set; }
        public ProgressEvent ProgressChanged { get; set; }

        /// <summary>
        /// Milliseconds, assigned to WebRequest.Timeout for every request built by CreateRequest.
        /// </summary>
        public static readonly int DEFAULT_TIMEOUT = 5000;

        /// <summary>
        /// Credentials are chosen from the URI scheme by GetDefaultCredentials.
        /// </summary>
        public Connection(string uri) : this(uri, GetDefaultCredentials(uri), DEFAULT_TIMEOUT)
        { }

        public Connection(string uri, ICredentials credentials, int timeout)
        {
            // we must set those properties, otherwise the connection will fail
            ServicePointManager.Expect100Continue = true;
            // ServicePointManager settings are process-wide, so building any Connection also
            // changes them for every later web request in the process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            Uri = uri;
            Credentials = credentials;
            Timeout = timeout;
        }

        /// <summary>
        /// Returns the size reported by the server. For HTTP the request keeps its default method
        /// and the length comes from the response headers; ContentLength is -1 when the server
        /// sends none.
        /// </summary>
        public long GetLength()
        {
            long length = 0L;
            WebRequest request = null;
            WebResponse response = null;

            try
            {
                request = this.CreateRequest(this.Uri);
                if (request is FtpWebRequest ftpRequest)
                {
                    ftpRequest.Method = "SIZE";
                }

                response = request.GetResponse();
                length = response.ContentLength;
            }
            finally
            {
                // this is critical please do not remove
                if (request != null)
                {
                    // Aborting first ends any transfer still open on the request before the
                    // response is closed; errors from either step are ignored so that the original
                    // exception, if any, is the one that escapes.
                    try { request.Abort(); } catch { }
                }
                if (response != null)
                {
                    try { response.Close(); } catch { }
                }
            }
            return length;
        }

        public async Task<long> GetLengthAsync()
        {
            long length = 0L;
            WebRequest request = null;
            WebResponse response = null;

            try
            {
                request = this.CreateRequest(this.Uri);
                if (request is FtpWebRequest ftpRequest)
                {
                    ftpRequest.Method = "SIZE";
                }

                // Same steps as GetLength, but without blocking the calling thread while waiting
                // for the response.
                response = await request.GetResponseAsync();
                length = response.ContentLength;
            }
            finally
            {
                // this is critical please do not remove
                if (request != null)
                {
                    try { request.Abort(); } catch { }
                }
                if (response != null)
                {
                    try { response.Close(); } catch { }
                }
            }
            return length;
        }

        /// <summary>
        /// Kept as properties rather than locals so that the response behind a returned stream
        /// outlives the GetStream call; each call overwrites them.
        /// </summary>
        private WebRequest request { get; set; }

        private WebResponse response { get; set; }

        /// <summary>
        /// The token is checked only between steps and is not passed to GetResponseAsync, so a
        /// cancel takes effect once the response arrives. The caller owns the returned stream and
        /// must close it.
        /// </summary>
        public async Task<Stream> GetStreamAsync(CancellationToken token)
        {
            try
            {
                token.ThrowIfCancellationRequested();
                request = CreateRequest(Uri);

                token.ThrowIfCancellationRequested();
                // force method as download !!!
                SetDownloadFileMethod(request);

                token.ThrowIfCancellationRequested();
                response = await request.GetResponseAsync();

                token.ThrowIfCancellationRequested();
                return response.GetResponseStream();
            }
            catch
            {
                // On any failure, including cancellation, the response is closed and the exception
                // rethrown unchanged.
                if (response != null)
                {
                    try { response.Close(); } catch { }
                }
                throw;
            }
        }

        /// <summary>
        /// Blocking form of GetStreamAsync; on success the response stays open for the returned
        /// stream.
        /// </summary>
        public Stream GetStream()
        {
            try
            {
                request = this.CreateRequest(this.Uri);
                this.SetDownloadFileMethod(request);

                response = request.GetResponse();
                return response.GetResponseStream();
            }
            catch
            {
                if (response != null)
                {
                    try { response.Close(); } catch { }
                }
                throw;
            }
        }

        private static ICredentials GetDefaultCredentials(string uri)
        {
            // A throwaway request is created here only to learn the scheme: FTP gets a
            // NetworkCredential whose user name comes from the settings, and any other scheme gets
            // the process's default credentials.
            if (WebRequest.Create(uri) is FtpWebRequest)
            {
                return new NetworkCredential(Properties.Settings.Default.UpdateFtpAnonymousUser, "YOUR_FTP_PASSWORD");
            }
            else
            {
                return CredentialCache.DefaultCredentials;
            }
        }

        private WebRequest SetFileSizeMethod(WebRequest request)
        {
            if (request is FtpWebRequest)
            {
                request.Method = "SIZE";
            }
            return request;
        }

        private WebRequest SetDownloadFileMethod(WebRequest request)
        {
            if (request is FtpWebRequest)
            {
                request.Method = "RETR";
            }
            return request;
        }

        /// <summary>
        /// WebRequest.Create picks FtpWebRequest or HttpWebRequest from the URI scheme.
        /// </summary>
        private WebRequest CreateRequest(string uri)
        {
            WebRequest webRequest = WebRequest.Create(uri);
            webRequest.Credentials = this.Credentials;
            webRequest.Timeout = this.Timeout;
            return webRequest;
        }

        public void CopyTo(Stream outStream)
        {
            byte[] buffer = new byte[4096];
            int bytesRead = 0;
            long progress = 0L;
            long total = 0;
            WebRequest request = null;
            WebResponse response = null;
            Stream stream = null;

            try
            {
                // The size lookup sends a separate request, so it is made only when someone
                // listens for progress.
                if (this.ProgressChanged != null)
                {
                    total = TryGetTotalSize();
                }

                request = CreateRequest(this.Uri);
                this.SetDownloadFileMethod(request);

                response = request.GetResponse();
                stream = response.GetResponseStream();

                // Read returns 0 only at the end of the body; each chunk is written before
                // progress is counted.
                while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    outStream.Write(buffer, 0, bytesRead);
                    progress += bytesRead;

                    // With an unknown size (0 or -1) no progress events are raised, but the copy
                    // still completes.
                    if (this.ProgressChanged != null && total > 0)
                    {
                        this.OnProgress(progress, total);
                    }
                }
            }
            finally
            {
                // this is critical please do not remove
                if (request != null)
                {
                    try { request.Abort(); } catch { }
                }
                if (response != null)
                {
                    try { response.Close(); } catch { }
                }
                if (stream != null)
                {
                    try { stream.Close(); } catch { }
                }
            }
        }

        /// <summary>
        /// Attempts to read the content length (total size) used to drive download progress events.
        /// Progress reporting is purely informative, so any size-lookup failure must NOT abort the download.
        /// A connection-level length lookup is unsupported by some network proxies and surfaced to callers
        /// as a ProtocolViolationException thrown out of the WebRequest hierarchy, which would otherwise
        /// bubble up to the UI and abort an otherwise successful download.
        /// </summary>
        private long TryGetTotalSize()
        {
            try
            {
                return this.GetLength();
            }
            catch (Exception ex)
            {
                Logger.LogInfo($"{nameof(Connection)}:{nameof(TryGetTotalSize)}: Size lookup failed for '{this.Uri}', continuing without progress. {ex.Message}");
                return 0L;
            }
        }

        /// <summary>
        /// Async counterpart of <see cref="TryGetTotalSize"/>; see its documentation. Never throws.
        /// </summary>
        private async Task<long> TryGetTotalSizeAsync()
        {
            try
            {
                return await this.GetLengthAsync();
            }
            catch (Exception ex)
            {
                Logger.LogInfo($"{nameof(Connection)}:{nameof(TryGetTotalSizeAsync)}: Size lookup failed for '{this.Uri}', continuing without progress. {ex.Message}");
                return 0L;
            }
        }

        public async Task CopyToAsync(Stream outStream, CancellationToken token)
        {
            byte[] buffer = new byte[4096];
            int bytesRead = 0;
            long progress = 0L;
            WebRequest request = null;
            WebResponse response = null;
            Stream stream = null;

            try
            {
                // Unlike CopyTo, this always looks up the size, even with no ProgressChanged
                // handler.
                long total = await this.TryGetTotalSizeAsync();

                token.ThrowIfCancellationRequested();
                
                request = CreateRequest(this.Uri);
                this.SetDownloadFileMethod(request);

                response = await request.GetResponseAsync();

                token.ThrowIfCancellationRequested();

                stream = response.GetResponseStream();

                // The token is passed to each read and write, so cancelling mid-transfer throws;
                // the finally block still aborts and closes everything.
                while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, token)) != 0)
                {
                    await outStream.WriteAsync(buffer, 0, bytesRead, token);
                    progress += bytesRead;

                    if (total > 0L)
                    {
                        this.OnProgress(progress, total);
                    }
                }
            }
            finally
            {
                // this is critical please do not remove
                if (request != null)
                {
                    try { request.Abort(); } catch { }
                }
                if (response != null)
                {
                    try { response.Close(); } catch { }
                }
                if (stream != null)
                {
                    try { stream.Close(); } catch { }
                }
            }
        }

        /// <summary>
        /// Exceptions thrown by the handler are logged rather than propagated, so a faulty progress
        /// handler cannot stop a download.
        /// </summary>
        private void OnProgress(long progress, long total)
        {
            try
            {
                this.ProgressChanged?.Invoke(progress, total);
            }
            catch (Exception ex)
            {
                Logger.LogError($"{nameof(Connection)}:{nameof(OnProgress)}: " + ex.ToString());
            }
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
