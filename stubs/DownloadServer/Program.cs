// Stand-in for the download server the program fetches DEFs, calibrations, layouts and its update
// list from; no such server exists here. It serves the files of a folder as they are over HTTP on
// loopback only, at http://localhost:8765/ (the default of the program's RootUri and UpdateUri).
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("FENLAVIK.Tests")]

namespace DownloadServer
{
    static class Program
    {
        private const string PREFIX = "http://localhost:8765/";

        static int Main(string[] args)
        {
            if (args.Length > 1 || (args.Length == 1 && args[0].StartsWith("-")))
            {
                Console.Error.WriteLine("usage: mono DownloadServer.exe [FOLDER]   (default: the www folder of stubs/DownloadServer)");
                return 1;
            }
            // The default is found from the build output, stubs/DownloadServer/bin/Debug/net48.
            string root = Path.GetFullPath(args.Length == 1 ? args[0]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "www"));
            if (!Directory.Exists(root))
            {
                Console.Error.WriteLine("folder not found: " + root);
                return 2;
            }

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(PREFIX);
            listener.Start();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                listener.Stop();
            };
            Console.WriteLine("DownloadServer: {0} on {1}. Ctrl+C stops.", root, PREFIX);
            Run(listener, root);
            return 0;
        }

        /// <summary>
        /// Serves the files of root on a started listener until it stops (the tests run it in
        /// their own process on a free port).
        /// </summary>
        internal static void Run(HttpListener listener, string root)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    break;
                }
                catch (HttpListenerException)
                {
                    continue;
                }
                Task.Run(() => Serve(context, root));
            }
        }

        /// <summary>
        /// GET and HEAD of a file under root, byte for byte; 404 for anything missing or outside
        /// root, 403 for a caller that is not on this machine.
        /// </summary>
        private static void Serve(HttpListenerContext context, string root)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            string path = null;
            try
            {
                if (!IPAddress.IsLoopback(request.RemoteEndPoint.Address))
                {
                    response.StatusCode = 403;
                }
                else if (request.HttpMethod != "GET" && request.HttpMethod != "HEAD")
                {
                    response.StatusCode = 405;
                }
                else
                {
                    string relative = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
                    path = Path.GetFullPath(Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar)));
                    if (!path.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar) || !File.Exists(path))
                    {
                        response.StatusCode = 404;
                        path = null;
                    }
                }

                if (path == null)
                {
                    response.ContentLength64 = 0;
                }
                else
                {
                    byte[] content = File.ReadAllBytes(path);
                    response.ContentType = path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? "application/xml" : "application/octet-stream";
                    response.ContentLength64 = content.Length;
                    if (request.HttpMethod == "GET")
                    {
                        response.OutputStream.Write(content, 0, content.Length);
                    }
                }
                Console.WriteLine("{0:HH:mm:ss} {1} {2} {3} {4}", DateTime.Now, request.HttpMethod, request.Url.AbsolutePath, response.StatusCode, response.ContentLength64);
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException)
            {
                // The program aborts the request it only asks the length with.
            }
            finally
            {
                try
                {
                    response.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
