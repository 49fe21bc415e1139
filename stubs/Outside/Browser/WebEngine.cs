// Stands in for the embedded web browser engine (a Chromium-based Windows Forms control library) that the
// device browser's ChromeBrowser hosts. Plain work instead of rendering: Engine.Initialize keeps the cache
// folder; a WebView fetches a page over HTTP(S) with the credentials it was given (Basic or Digest, as the
// server asks), and shows the page's address, status, title and text (tags removed) in a read-only
// RichTextBox. Local storage items are kept per view; scripts are accepted and ignored (their result is
// null). Stop aborts the request in progress; Reload fetches the current address again.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace WebEngine
{
    /// <summary>Process-wide engine set-up.</summary>
    public static class Engine
    {
        /// <summary>True after the first Initialize.</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>Folder for the engine's cache, created on Initialize.</summary>
        public static string CachePath { get; private set; }

        /// <summary>Starts the engine once; later calls do nothing. The library location is not used here.</summary>
        public static void Initialize(string cachePath, string libraryLocation)
        {
            if (IsInitialized)
            {
                return;
            }
            CachePath = cachePath;
            if (!string.IsNullOrEmpty(cachePath))
            {
                try
                {
                    Directory.CreateDirectory(cachePath);
                }
                catch (Exception)
                {
                    // A cache folder that cannot be made leaves the engine without a cache, as the real one does.
                }
            }
            IsInitialized = true;
        }
    }

    /// <summary>The result of one page load.</summary>
    public class LoadResultEventArgs : EventArgs
    {
        public LoadResultEventArgs(string url, int statusCode, string title, string errorText)
        {
            Url = url;
            StatusCode = statusCode;
            Title = title;
            ErrorText = errorText;
        }

        public string Url { get; }

        /// <summary>HTTP status, or 0 when no answer came.</summary>
        public int StatusCode { get; }

        public string Title { get; }

        /// <summary>Null when the page loaded.</summary>
        public string ErrorText { get; }
    }

    /// <summary>The engine's view control.</summary>
    public class WebView : UserControl
    {
        private readonly RichTextBox textBox;
        private readonly Dictionary<string, string> localStorage = new Dictionary<string, string>();
        private NetworkCredential credential;
        private CancellationTokenSource loadCancellation;

        public WebView()
        {
            textBox = new RichTextBox
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                BorderStyle = BorderStyle.None,
                DetectUrls = false,
                BackColor = Color.White
            };
            Controls.Add(textBox);
        }

        /// <summary>Raised on the UI thread when a load ends, loaded or failed (not when stopped).</summary>
        public event EventHandler<LoadResultEventArgs> LoadFinished;

        /// <summary>The address last loaded or being loaded.</summary>
        public string Address { get; private set; }

        /// <summary>The title of the page shown, or null.</summary>
        public string Title { get; private set; }

        /// <summary>The text shown for the page.</summary>
        public string PageText => textBox.Text;

        /// <summary>True while a request is in progress.</summary>
        public bool IsLoading => loadCancellation != null;

        /// <summary>Local storage items as the page would see them.</summary>
        public IDictionary<string, string> LocalStorage => localStorage;

        public override Color BackColor
        {
            get => base.BackColor;
            set { base.BackColor = value; if (textBox != null) textBox.BackColor = value; }
        }

        public override Color ForeColor
        {
            get => base.ForeColor;
            set { base.ForeColor = value; if (textBox != null) textBox.ForeColor = value; }
        }

        /// <summary>Credentials offered when the server asks for authentication.</summary>
        public void SetCredentials(string userName, string password)
        {
            credential = userName == null ? null : new NetworkCredential(userName, password);
        }

        /// <summary>Replaces the local storage items.</summary>
        public void SetLocalStorage(IDictionary<string, string> items)
        {
            localStorage.Clear();
            if (items != null)
            {
                foreach (var item in items)
                {
                    localStorage[item.Key] = item.Value;
                }
            }
        }

        /// <summary>Scripts are accepted and ignored; the result is always null.</summary>
        public Task<object> ExecuteScriptAsync(string script)
        {
            return Task.FromResult<object>(null);
        }

        /// <summary>Aborts the request in progress, if any.</summary>
        public void Stop()
        {
            loadCancellation?.Cancel();
            loadCancellation = null;
        }

        /// <summary>Fetches the current address again.</summary>
        public Task ReloadAsync()
        {
            return Address == null ? Task.FromResult(0) : LoadAsync(Address);
        }

        /// <summary>Clears the view.</summary>
        public void Clear()
        {
            Stop();
            Address = null;
            Title = null;
            textBox.Clear();
        }

        /// <summary>Fetches the page and shows its text. Call on the UI thread.</summary>
        public async Task LoadAsync(string url)
        {
            Stop();
            var cancellation = new CancellationTokenSource();
            loadCancellation = cancellation;
            Address = url;
            Title = null;
            textBox.Text = "Loading " + url + " ...";

            int statusCode = 0;
            string body = null;
            string error = null;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.UserAgent = "WebEngine stand-in";
                if (credential != null)
                {
                    var cache = new CredentialCache();
                    var uri = new Uri(url);
                    cache.Add(new Uri(uri.GetLeftPart(UriPartial.Authority)), "Basic", credential);
                    cache.Add(new Uri(uri.GetLeftPart(UriPartial.Authority)), "Digest", credential);
                    request.Credentials = cache;
                }
                using (cancellation.Token.Register(() => request.Abort(), false))
                {
                    try
                    {
                        using (var response = (HttpWebResponse)await request.GetResponseAsync())
                        {
                            statusCode = (int)response.StatusCode;
                            body = await ReadBodyAsync(response);
                        }
                    }
                    catch (WebException ex) when (ex.Response is HttpWebResponse errorResponse)
                    {
                        statusCode = (int)errorResponse.StatusCode;
                        body = await ReadBodyAsync(errorResponse);
                        error = statusCode + " " + errorResponse.StatusDescription;
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            if (cancellation.IsCancellationRequested || IsDisposed)
            {
                return;
            }
            loadCancellation = null;

            Title = ExtractTitle(body);
            ShowPage(url, statusCode, Title, ExtractText(body), error);
            LoadFinished?.Invoke(this, new LoadResultEventArgs(url, statusCode, Title, error));
        }

        private static async Task<string> ReadBodyAsync(HttpWebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return await reader.ReadToEndAsync();
            }
        }

        private void ShowPage(string url, int statusCode, string title, string text, string error)
        {
            textBox.Clear();
            textBox.SelectionFont = new Font(Font, FontStyle.Bold);
            textBox.AppendText((string.IsNullOrEmpty(title) ? url : title) + Environment.NewLine);
            textBox.SelectionFont = Font;
            textBox.AppendText(url + (statusCode > 0 ? "  [" + statusCode + "]" : string.Empty) + Environment.NewLine);
            if (error != null)
            {
                textBox.AppendText("Error: " + error + Environment.NewLine);
            }
            textBox.AppendText(Environment.NewLine + text);
        }

        private static string ExtractTitle(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return null;
            }
            var match = Regex.Match(html, @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value.Trim()) : null;
        }

        private static string ExtractText(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }
            // Scripts and styles are dropped (scripts are not run), block ends become line breaks, other tags vanish.
            var text = Regex.Replace(html, @"<(script|style|head)[^>]*>.*?</\1>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, @"<(br|/p|/div|/h\d|/li|/tr|/title)[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]+>", string.Empty);
            text = WebUtility.HtmlDecode(text);
            text = Regex.Replace(text, @"[ \t]+", " ");
            text = Regex.Replace(text, @"\s*\n\s*", "\n");
            return text.Trim();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();
            }
            base.Dispose(disposing);
        }
    }
}
