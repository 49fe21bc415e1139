// Stands in for the maker's download site that the update check reads (RemoteUpgradeService in part 004):
// an HttpListener on http://127.0.0.1:<free port>/updates/ that answers
//   GET ver.txt      -> the latest version as its only text, e.g. "2.1.0.0"
//   GET relnote.txt  -> the release notes: "Changes since version X" sections of "- [Feature] text" lines
// from its state (Version, ReleaseNotes); anything else is 404. Start(folder) takes the state from the files
// ver.txt and relnote.txt in a folder. Point the product at it with TELVONEX_UPDATE_URL=UpdateServer.Url.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Stubs.Updates
{
    public static class UpdateServer
    {
        private static readonly object Sync = new object();

        /// <summary>Base address, ending in '/', once started.</summary>
        public static string Url { get; private set; }

        /// <summary>The latest version served in ver.txt.</summary>
        public static string Version { get; set; } = "1.0.0.0";

        /// <summary>The text served as relnote.txt.</summary>
        public static string ReleaseNotes { get; set; } = string.Empty;

        /// <summary>Number of requests answered.</summary>
        public static int RequestCount { get; private set; }

        /// <summary>Starts the server once (state from ver.txt/relnote.txt in folder, when given) and returns its Url.</summary>
        public static string Start(string folder = null)
        {
            lock (Sync)
            {
                if (folder != null)
                {
                    Version = File.ReadAllText(Path.Combine(folder, "ver.txt")).Trim();
                    var notes = Path.Combine(folder, "relnote.txt");
                    ReleaseNotes = File.Exists(notes) ? File.ReadAllText(notes) : string.Empty;
                }
                if (Url != null) return Url;
                Url = LoopbackServer.Start(Answer) + "updates/";
                return Url;
            }
        }

        private static int Answer(HttpListenerRequest request, out string contentType, out byte[] body)
        {
            string text;
            lock (Sync)
            {
                RequestCount++;
                var file = request.Url.AbsolutePath.Substring("/updates/".Length);
                text = request.HttpMethod != "GET" ? null : file == "ver.txt" ? Version : file == "relnote.txt" ? ReleaseNotes : null;
            }
            contentType = "text/plain; charset=utf-8";
            body = Encoding.UTF8.GetBytes(text ?? "Not found");
            return text == null ? 404 : 200;
        }
    }
}
