// Stands in for the cameras' dewarping interfaces that the dewarping plug-in (part 002) calls, through the
// recording server's driver commands or directly over HTTP: telvonex-cgi/view/param.cgi (the same
// "root.Group.Name=value" lists as param.cgi; Properties.TransformTable.TransformTable tells whether the
// camera keeps transform tables), the text overlay parameters (Image.I0.Text.*, Image.I0.Overlay.*) read
// through param.cgi, and telvonex-cgi/transform-table.cgi (JSON POSTs {apiVersion, context, method,
// params}: getSupportedVersions, listTables, getTable with the table Base64-encoded, or an "error" object).
// Cameras of other brands answer 404 on these paths. The maker's cameras with a panoramic lens (site file)
// keep transform tables: one per image sensor, each a grid of source points (little-endian int32 columns,
// rows, then float32 x, y per point) computed from the camera's frame size; a test or a run may change
// CameraState.Items[TablesKey] or [VersionsKey].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VideoOS.Platform;

namespace Stubs.Camera
{
    /// <summary>A transform table kept by a camera.</summary>
    public class TransformTableEntry
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public byte[] Data { get; set; }
    }

    public static class DewarpHandlers
    {
        /// <summary>CameraState.Items key of the camera's List&lt;TransformTableEntry&gt;.</summary>
        public const string TablesKey = "Dewarp.TransformTables";
        /// <summary>CameraState.Items key of the API versions (List&lt;string&gt;) transform-table.cgi supports.</summary>
        public const string VersionsKey = "Dewarp.ApiVersions";

        public static void Register()
        {
            CameraServer.AddInitializer(Seed);
            // Same parameter store and format as param.cgi (DeviceBrowserHandlers).
            CameraServer.Register("telvonex-cgi/view/param.cgi", (state, request) => !IsTelvonex(state) ? NotFound(request)
                : CameraServer.Handle(state.Id, request.Method, "telvonex-cgi/param.cgi?" + request.Query, request.Body));
            CameraServer.Register("telvonex-cgi/transform-table.cgi", (state, request) => !IsTelvonex(state) ? NotFound(request) : TransformTable(state, request));
        }

        /// <summary>A camera of another brand has none of these interfaces.</summary>
        private static bool IsTelvonex(CameraState state) => string.Equals(state.Brand, "Telvonex", StringComparison.OrdinalIgnoreCase);

        private static CameraResponse NotFound(CameraRequest request) => CameraResponse.Error(404, "Not found: " + request.Path);

        /// <summary>The maker's cameras: text overlay parameters; tables for those with a panoramic lens.</summary>
        private static void Seed(CameraState state)
        {
            if (!IsTelvonex(state)) return;
            var cameras = StubSite.Current.CamerasOf(state.Id).ToList();
            var panoramic = cameras.Any(c => string.Equals(c.Lens, "Panoramic", StringComparison.OrdinalIgnoreCase));
            var p = state.Parameters;
            p["Image.I0.Overlay.Enabled"] = "no";
            p["Image.I0.Text.TextEnabled"] = "yes";
            p["Image.I0.Text.TextSize"] = "medium";
            p["Image.I0.Text.Position"] = "top";
            p["Image.I0.Text.String"] = cameras.Select(c => c.Name).FirstOrDefault() ?? state.Model;
            p["Properties.TransformTable.TransformTable"] = panoramic ? "yes" : "no";
            state.Items[VersionsKey] = new List<string> { "1.0" };
            var size = FrameSize(cameras.FirstOrDefault());
            state.Items[TablesKey] = !panoramic ? new List<TransformTableEntry>() : new List<TransformTableEntry>
            {
                new TransformTableEntry { Id = "corridor-left", Description = "Left sensor", Data = Grid(size, 0, 2) },
                new TransformTableEntry { Id = "corridor-right", Description = "Right sensor", Data = Grid(size, 1, 2) },
            };
        }

        /// <summary>The size of the camera's first frame file (PNG/JPEG header read by System.Drawing), or 1920x1080.</summary>
        private static System.Drawing.Size FrameSize(StubCamera camera)
        {
            try
            {
                var path = StubSite.Current.DataPath(camera?.Frames);
                var file = Directory.Exists(path) ? Directory.GetFiles(path).OrderBy(f => f).FirstOrDefault() : path;
                using (var image = System.Drawing.Image.FromFile(file)) return image.Size;
            }
            catch (Exception)
            {
                return new System.Drawing.Size(1920, 1080);
            }
        }

        /// <summary>A 16x9 grid of the source points of one of <paramref name="count"/> side-by-side sensors.</summary>
        private static byte[] Grid(System.Drawing.Size size, int index, int count)
        {
            const int columns = 16, rows = 9;
            using (var memory = new MemoryStream())
            using (var writer = new BinaryWriter(memory))
            {
                writer.Write(columns);
                writer.Write(rows);
                var width = (float)size.Width / count;
                for (var r = 0; r < rows; r++)
                    for (var c = 0; c < columns; c++)
                    {
                        writer.Write(index * width + c * width / (columns - 1));
                        writer.Write(r * (float)size.Height / (rows - 1));
                    }
                writer.Flush();
                return memory.ToArray();
            }
        }

        /// <summary>The JSON API of transform-table.cgi.</summary>
        private static CameraResponse TransformTable(CameraState state, CameraRequest request)
        {
            if (request.Method != "POST") return CameraResponse.Error(405, "Method not allowed");
            JObject call;
            try
            {
                call = JObject.Parse(request.BodyText);
            }
            catch (JsonException ex)
            {
                return Reply(null, null, error: new { code = 4002, message = "Malformed JSON: " + ex.Message });
            }
            var version = (string)call["apiVersion"];
            var method = (string)call["method"];
            var versions = state.Items.TryGetValue(VersionsKey, out var v) ? (List<string>)v : new List<string>();
            var tables = state.Items.TryGetValue(TablesKey, out var t) ? (List<TransformTableEntry>)t : new List<TransformTableEntry>();
            if (method == "getSupportedVersions") return Reply(method, versions.LastOrDefault(), data: new { apiVersions = versions });
            if (string.IsNullOrEmpty(version) || !versions.Contains(version))
                return Reply(method, version, error: new { code = 4001, message = "Unsupported API version: " + version });
            switch (method)
            {
                case "listTables":
                    return Reply(method, version, data: new { items = tables.Select(x => new { id = x.Id, description = x.Description }) });
                case "getTable":
                    var id = (string)call["params"]?["id"];
                    var table = tables.FirstOrDefault(x => x.Id == id);
                    return table == null
                        ? Reply(method, version, error: new { code = 2001, message = "No table with id " + id })
                        : Reply(method, version, data: new { id = table.Id, table = Convert.ToBase64String(table.Data) });
                default:
                    return Reply(method, version, error: new { code = 4003, message = "Method not supported: " + method });
            }
        }

        private static CameraResponse Reply(string method, string version, object data = null, object error = null)
        {
            var reply = new JObject { ["apiVersion"] = version ?? "1.0", ["context"] = "DewarpingSDK" };
            if (method != null) reply["method"] = method;
            if (data != null) reply["data"] = JToken.FromObject(data);
            if (error != null) reply["error"] = JToken.FromObject(error);
            return CameraResponse.Json(reply.ToString(Formatting.None));
        }
    }
}
