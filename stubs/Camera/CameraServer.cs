// Stands in for the network cameras' own HTTP servers (the maker's CGI API and web pages on each camera).
// One HttpListener per hardware of the site file (stubs/site.json) on http://127.0.0.1:<Port>/, checking
// Basic or Digest authentication against the hardware's user name and password (401 with a
// WWW-Authenticate challenge otherwise). Every camera has a CameraState (brand, model, serial, firmware,
// param.cgi parameters, installed applications, restart counter, and Items for other areas); handlers
// compute their answers from that state, so a change of state shows at the next request.
//
// How to extend (parts 002, 004): write the handlers of an area in a file of their own beside this one,
// e.g. stubs/Camera/DewarpHandlers.cs, as a static class with `public static void Register()` that calls
// CameraServer.Register("telvonex-cgi/some.cgi", (state, request) => ...) for each path (a path ending in
// '*' matches every path that starts with it; exact paths win) and, when the area keeps state, calls
// CameraServer.AddInitializer(state => ...) to seed it; then add that Register to the Areas list below.
//
// In-process use (the recording server stand-in forwarding driver commands): CameraServer.Handle(
// hardwareId, "GET", "telvonex-cgi/param.cgi?action=list&group=Brand", null) runs the same handlers
// against the same state without HTTP and without authentication (the recording server has already
// checked its caller) and returns the status code and body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Stubs.Camera
{
    /// <summary>One request as the handlers see it, from HTTP or from an in-process call.</summary>
    public class CameraRequest
    {
        public string Method { get; set; } = "GET";
        /// <summary>Path without the leading '/', e.g. "telvonex-cgi/param.cgi".</summary>
        public string Path { get; set; } = string.Empty;
        /// <summary>Query without '?', not decoded.</summary>
        public string Query { get; set; } = string.Empty;
        public string ContentType { get; set; }
        public byte[] Body { get; set; } = new byte[0];
        public string BodyText => Encoding.UTF8.GetString(Body ?? new byte[0]);

        /// <summary>Query parameters, decoded, in their order; a key without '=' has an empty value.</summary>
        public List<KeyValuePair<string, string>> QueryPairs =>
            (Query ?? string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2))
                .Select(p => new KeyValuePair<string, string>(Uri.UnescapeDataString(p[0].Replace('+', ' ')),
                    p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : string.Empty))
                .ToList();

        /// <summary>The first value of a query parameter, or null.</summary>
        public string Get(string key) => QueryPairs.Where(p => p.Key == key).Select(p => p.Value).FirstOrDefault();
    }

    /// <summary>A handler's answer.</summary>
    public class CameraResponse
    {
        public int StatusCode { get; set; } = 200;
        public string ContentType { get; set; } = "text/plain";
        public byte[] Body { get; set; } = new byte[0];
        public string BodyText => Encoding.UTF8.GetString(Body ?? new byte[0]);

        public static CameraResponse Text(string text, string contentType = "text/plain", int status = 200) =>
            new CameraResponse { StatusCode = status, ContentType = contentType + "; charset=utf-8", Body = Encoding.UTF8.GetBytes(text ?? string.Empty) };
        public static CameraResponse Xml(string xml) => Text(xml, "text/xml");
        public static CameraResponse Json(string json) => Text(json, "application/json");
        public static CameraResponse Html(string html) => Text(html, "text/html");
        public static CameraResponse Error(int status, string text) => Text(text, "text/plain", status);
    }

    /// <summary>An application installed on a camera (listed by applications/list.cgi and packagemanager.cgi).</summary>
    public class CameraApplication
    {
        /// <summary>Package name, e.g. "objectanalytics".</summary>
        public string Name { get; set; }
        public string NiceName { get; set; }
        public string Vendor { get; set; } = "Telvonex";
        public string Version { get; set; }
        /// <summary>The store's application id (a number), or empty.</summary>
        public string ApplicationId { get; set; } = string.Empty;
        public bool Running { get; set; } = true;
        /// <summary>Relative path of the application's page, e.g. "local/objectanalytics/index.html"; empty when it has none.</summary>
        public string ConfigurationPage { get; set; } = string.Empty;
        /// <summary>2: listed by applications/list.cgi; 3: only by the package manager.</summary>
        public int Generation { get; set; } = 2;
    }

    /// <summary>The state of one camera stand-in.</summary>
    public class CameraState
    {
        public CameraState(StubHardware hardware)
        {
            Hardware = hardware;
            Brand = hardware.Brand;
            Model = hardware.Model;
            SerialNumber = hardware.SerialNumber;
            FirmwareVersion = hardware.FirmwareVersion;
            UserName = hardware.UserName;
            Password = hardware.Password;
        }

        public StubHardware Hardware { get; }
        public Guid Id => Hardware.Id;
        public string Brand { get; set; }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public string FirmwareVersion { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>"Digest" or "Basic": the challenge sent with a 401. Either kind of answer is accepted.</summary>
        public string AuthScheme { get; set; } = "Digest";
        /// <summary>param.cgi parameters by full name without "root.", e.g. "Brand.ProdFullName".</summary>
        public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<CameraApplication> Applications { get; } = new List<CameraApplication>();
        public int RestartCount { get; set; }
        /// <summary>"METHOD path?query" of every request handled, oldest first.</summary>
        public List<string> RequestLog { get; } = new List<string>();
        /// <summary>State of other areas, by a key the area chooses.</summary>
        public Dictionary<string, object> Items { get; } = new Dictionary<string, object>();
    }

    /// <summary>The camera stand-ins: listeners, states and the handler table.</summary>
    public static class CameraServer
    {
        /// <summary>The areas whose handlers are registered on first use. Add your area's Register here.</summary>
        private static readonly Action[] Areas =
        {
            DeviceBrowserHandlers.Register,
            DewarpHandlers.Register,
            OscHandlers.Register,
        };

        private static readonly object Sync = new object();
        private static readonly Dictionary<string, Func<CameraState, CameraRequest, CameraResponse>> Handlers =
            new Dictionary<string, Func<CameraState, CameraRequest, CameraResponse>>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<Action<CameraState>> Initializers = new List<Action<CameraState>>();
        private static readonly Dictionary<Guid, CameraState> States = new Dictionary<Guid, CameraState>();
        private static readonly Dictionary<Guid, HttpListener> Listeners = new Dictionary<Guid, HttpListener>();
        private static readonly HashSet<string> Nonces = new HashSet<string>();
        private static bool areasRegistered;

        private static void EnsureAreas()
        {
            lock (Sync)
            {
                if (areasRegistered) return;
                areasRegistered = true;
            }
            foreach (var register in Areas) register();
        }

        /// <summary>Adds (or replaces) the handler of a path ("a/b.cgi", or a prefix "local/*").</summary>
        public static void Register(string path, Func<CameraState, CameraRequest, CameraResponse> handler)
        {
            lock (Sync) Handlers[path.TrimStart('/')] = handler;
        }

        /// <summary>Adds a step run on every camera state when it is created (to seed an area's state).</summary>
        public static void AddInitializer(Action<CameraState> initializer)
        {
            lock (Sync) Initializers.Add(initializer);
        }

        /// <summary>The state of a hardware of the current site, created on first use.</summary>
        public static CameraState GetState(Guid hardwareId)
        {
            EnsureAreas();
            lock (Sync)
            {
                if (States.TryGetValue(hardwareId, out var state)) return state;
            }
            var hardware = StubSite.Current.FindHardware(hardwareId) ?? throw new ArgumentException("No hardware " + hardwareId + " in the site file");
            return CreateState(hardware);
        }

        private static CameraState CreateState(StubHardware hardware)
        {
            EnsureAreas();
            lock (Sync)
            {
                if (States.TryGetValue(hardware.Id, out var existing)) return existing;
                var state = new CameraState(hardware);
                foreach (var init in Initializers) init(state);
                States[hardware.Id] = state;
                return state;
            }
        }

        /// <summary>Starts a listener for every enabled hardware of the site.</summary>
        public static void StartAll(StubSite site)
        {
            foreach (var hardware in site.Hardware.Where(h => h.Enabled)) Start(hardware);
        }

        /// <summary>Starts the listener of one hardware on http://HostName:Port/ (does nothing when it runs).</summary>
        public static CameraState Start(StubHardware hardware)
        {
            var state = CreateState(hardware);
            lock (Sync)
            {
                if (Listeners.ContainsKey(hardware.Id)) return state;
                var listener = new HttpListener();
                listener.Prefixes.Add("http://" + hardware.HostName + ":" + hardware.Port + "/");
                listener.Start();
                Listeners[hardware.Id] = listener;
                Task.Run(() => ListenAsync(listener, state));
            }
            return state;
        }

        /// <summary>Stops the listener of one hardware; its state is kept.</summary>
        public static void Stop(Guid hardwareId)
        {
            HttpListener listener;
            lock (Sync)
            {
                if (!Listeners.TryGetValue(hardwareId, out listener)) return;
                Listeners.Remove(hardwareId);
            }
            listener.Close();
        }

        public static void StopAll()
        {
            List<Guid> ids;
            lock (Sync) ids = Listeners.Keys.ToList();
            ids.ForEach(Stop);
        }

        /// <summary>
        /// Runs a request in-process (no HTTP, no authentication): e.g. Handle(id, "GET",
        /// "telvonex-cgi/param.cgi?action=list&amp;group=Brand", null). Returns the status code and the body.
        /// </summary>
        public static CameraResponse Handle(Guid hardwareId, string verb, string pathAndQuery, byte[] body)
        {
            var split = (pathAndQuery ?? string.Empty).TrimStart('/').Split(new[] { '?' }, 2);
            return Dispatch(GetState(hardwareId), new CameraRequest
            {
                Method = (verb ?? "GET").ToUpperInvariant(),
                Path = split[0],
                Query = split.Length > 1 ? split[1] : string.Empty,
                Body = body ?? new byte[0]
            });
        }

        private static CameraResponse Dispatch(CameraState state, CameraRequest request)
        {
            Func<CameraState, CameraRequest, CameraResponse> handler;
            lock (Sync)
            {
                if (!Handlers.TryGetValue(request.Path, out handler))
                {
                    handler = Handlers.Where(h => h.Key.EndsWith("*") && request.Path.StartsWith(h.Key.TrimEnd('*'), StringComparison.OrdinalIgnoreCase))
                        .OrderByDescending(h => h.Key.Length).Select(h => h.Value).FirstOrDefault();
                }
            }
            lock (state)
            {
                state.RequestLog.Add(request.Method + " " + request.Path + (string.IsNullOrEmpty(request.Query) ? string.Empty : "?" + request.Query));
                if (handler == null) return CameraResponse.Error(404, "Not found: " + request.Path);
                try
                {
                    return handler(state, request);
                }
                catch (Exception ex)
                {
                    return CameraResponse.Error(500, ex.Message);
                }
            }
        }

        private static async Task ListenAsync(HttpListener listener, CameraState state)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                var _ = Task.Run(() => Serve(context, state));
            }
        }

        private static void Serve(HttpListenerContext context, CameraState state)
        {
            var response = context.Response;
            try
            {
                var http = context.Request;
                byte[] body;
                using (var memory = new MemoryStream())
                {
                    http.InputStream.CopyTo(memory);
                    body = memory.ToArray();
                }

                CameraResponse answer;
                if (!IsAuthorized(state, http.HttpMethod, http.Headers["Authorization"]))
                {
                    answer = CameraResponse.Error(401, "Unauthorized");
                    response.AddHeader("WWW-Authenticate", Challenge(state));
                }
                else
                {
                    answer = Dispatch(state, new CameraRequest
                    {
                        Method = http.HttpMethod,
                        Path = http.Url.AbsolutePath.TrimStart('/'),
                        Query = http.Url.Query.TrimStart('?'),
                        ContentType = http.ContentType,
                        Body = body
                    });
                }

                response.StatusCode = answer.StatusCode;
                response.ContentType = answer.ContentType;
                response.ContentLength64 = answer.Body.Length;
                response.OutputStream.Write(answer.Body, 0, answer.Body.Length);
            }
            catch (Exception)
            {
                // The client went away; nothing to answer.
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        #region Authentication
        private static string Realm(CameraState state) => "Camera " + state.SerialNumber;

        private static string Challenge(CameraState state)
        {
            if (string.Equals(state.AuthScheme, "Basic", StringComparison.OrdinalIgnoreCase))
            {
                return "Basic realm=\"" + Realm(state) + "\"";
            }
            var nonce = Guid.NewGuid().ToString("N");
            lock (Nonces) Nonces.Add(nonce);
            return "Digest realm=\"" + Realm(state) + "\", nonce=\"" + nonce + "\", algorithm=MD5, qop=\"auth\"";
        }

        /// <summary>Checks a Basic or Digest Authorization header against the camera's user name and password.</summary>
        private static bool IsAuthorized(CameraState state, string method, string header)
        {
            if (string.IsNullOrEmpty(header)) return false;
            if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                string decoded;
                try { decoded = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())); }
                catch (FormatException) { return false; }
                return decoded == state.UserName + ":" + state.Password;
            }
            if (!header.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase)) return false;

            var fields = ParseDigest(header.Substring(7));
            string Field(string key) => fields.TryGetValue(key, out var v) ? v : null;
            var nonce = Field("nonce");
            lock (Nonces)
            {
                if (nonce == null || !Nonces.Contains(nonce)) return false;
            }
            if (Field("username") != state.UserName || Field("realm") != Realm(state)) return false;

            var ha1 = Md5(state.UserName + ":" + Realm(state) + ":" + state.Password);
            var ha2 = Md5(method + ":" + Field("uri"));
            var expected = Field("qop") == null
                ? Md5(ha1 + ":" + nonce + ":" + ha2)
                : Md5(ha1 + ":" + nonce + ":" + Field("nc") + ":" + Field("cnonce") + ":" + Field("qop") + ":" + ha2);
            return string.Equals(expected, Field("response"), StringComparison.OrdinalIgnoreCase);
        }

        private static Dictionary<string, string> ParseDigest(string text)
        {
            var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var i = 0;
            while (i < text.Length)
            {
                while (i < text.Length && (text[i] == ' ' || text[i] == ',')) i++;
                var eq = text.IndexOf('=', i);
                if (eq < 0) break;
                var key = text.Substring(i, eq - i).Trim();
                i = eq + 1;
                string value;
                if (i < text.Length && text[i] == '"')
                {
                    var end = text.IndexOf('"', i + 1);
                    if (end < 0) end = text.Length;
                    value = text.Substring(i + 1, end - i - 1);
                    i = end + 1;
                }
                else
                {
                    var end = text.IndexOf(',', i);
                    if (end < 0) end = text.Length;
                    value = text.Substring(i, end - i).Trim();
                    i = end;
                }
                fields[key] = value;
            }
            return fields;
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }
        #endregion
    }
}
