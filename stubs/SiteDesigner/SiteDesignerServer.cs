// Stands in for the site designer's access-code web API (the project settings export that the site design
// import wizard reads with an access code). An HttpListener on http://127.0.0.1:<free port>/ that answers
//   GET external-api/project/settings/v1?token=<access code>  -> the design file <folder>/<access code>.asds
//                                                              (application/json), or 404 when there is none.
// Point the product at it with TELVONEX_SITEDESIGNER_URL=SiteDesignerServer.Url.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Stubs.SiteDesigner
{
    public static class SiteDesignerServer
    {
        private const string SettingsPath = "external-api/project/settings/v1";
        private static readonly object Sync = new object();
        private static HttpListener listener;

        /// <summary>Folder of the designs served, one file per access code.</summary>
        public static string Folder { get; set; }

        /// <summary>The settings address up to and including "token=", once started.</summary>
        public static string Url { get; private set; }

        /// <summary>Starts the server once on a free port and returns its Url; designs are read from folder.</summary>
        public static string Start(string folder)
        {
            lock (Sync)
            {
                Folder = folder;
                if (listener != null) return Url;
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                listener = new HttpListener();
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                Url = $"http://127.0.0.1:{port}/{SettingsPath}?token=";
                Task.Run(() => ListenAsync(listener));
                return Url;
            }
        }

        private static async Task ListenAsync(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext context;
                try { context = await l.GetContextAsync(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception) { context.Response.StatusCode = 500; }
                finally { context.Response.Close(); }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var token = request.QueryString["token"] ?? string.Empty;
            var file = Path.Combine(Folder ?? ".", token + ".asds");
            var found = request.HttpMethod == "GET" && request.Url.AbsolutePath.Trim('/') == SettingsPath
                && token.Length > 0 && token.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(file);
            var body = Encoding.UTF8.GetBytes(found ? File.ReadAllText(file) : "No project for this access code");
            context.Response.StatusCode = found ? 200 : 404;
            context.Response.ContentType = found ? "application/json" : "text/plain";
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
