// Stands in for the site designer's access-code web API (the project settings export that the site design
// import wizard reads with an access code). An HttpListener on http://127.0.0.1:<free port>/ that answers
//   GET external-api/project/settings/v1?token=<access code>  -> the design file <folder>/<access code>.asds
//                                                              (application/json), or 404 when there is none.
// Point the product at it with TELVONEX_SITEDESIGNER_URL=SiteDesignerServer.Url.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Stubs.SiteDesigner
{
    public static class SiteDesignerServer
    {
        private const string SettingsPath = "external-api/project/settings/v1";
        private static readonly object Sync = new object();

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
                if (Url != null) return Url;
                Url = LoopbackServer.Start(Answer) + SettingsPath + "?token=";
                return Url;
            }
        }

        private static int Answer(HttpListenerRequest request, out string contentType, out byte[] body)
        {
            var token = request.QueryString["token"] ?? string.Empty;
            var file = Path.Combine(Folder ?? ".", token + ".asds");
            var found = request.HttpMethod == "GET" && request.Url.AbsolutePath.Trim('/') == SettingsPath
                && token.Length > 0 && token.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(file);
            body = Encoding.UTF8.GetBytes(found ? File.ReadAllText(file) : "No project for this access code");
            contentType = found ? "application/json" : "text/plain";
            return found ? 200 : 404;
        }
    }
}
