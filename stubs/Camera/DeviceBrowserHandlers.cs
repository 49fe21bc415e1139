// Stands in for the camera's CGI paths and web pages that the device browser (part 003) calls:
// param.cgi (list/update of parameters as "root.Group.Name=value" lines), applications/list.cgi (XML list of
// the installed applications), packagemanager.cgi (JSON package list, API 1.3), restart.cgi (counts
// restarts), the settings page operator/basic.shtml and the applications' own pages under local/.
// Every answer is computed from the camera's CameraState; see CameraServer.cs for the core.
using System;
using System.Linq;
using System.Security;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Camera
{
    public static class DeviceBrowserHandlers
    {
        public static void Register()
        {
            CameraServer.AddInitializer(Seed);
            CameraServer.Register("telvonex-cgi/param.cgi", Param);
            CameraServer.Register("telvonex-cgi/applications/list.cgi", ApplicationList);
            CameraServer.Register("telvonex-cgi/packagemanager.cgi", PackageManager);
            CameraServer.Register("telvonex-cgi/restart.cgi", Restart);
            CameraServer.Register("operator/basic.shtml", SettingsPage);
            CameraServer.Register("local/*", ApplicationPage);
        }

        /// <summary>Parameters from the site file; the maker's own cameras get a set of applications.</summary>
        private static void Seed(CameraState state)
        {
            var isTelvonex = string.Equals(state.Brand, "Telvonex", StringComparison.OrdinalIgnoreCase);
            var p = state.Parameters;
            p["Brand.Brand"] = state.Brand;
            p["Brand.ProdFullName"] = state.Model;
            p["Brand.ProdNbr"] = (state.Model ?? string.Empty).Split(' ').Last();
            p["Properties.System.SerialNumber"] = state.SerialNumber;
            p["Properties.Firmware.Version"] = state.FirmwareVersion;
            p["Properties.PackageManager.LicenseKeyManagement"] = isTelvonex ? "yes" : "no";
            p["Network.eth0.MACAddress"] = state.Hardware.MacAddress;
            if (!isTelvonex)
            {
                return;
            }
            state.Applications.Add(new CameraApplication { Name = "objectanalytics", NiceName = "Object Analytics", Version = "1.0.2", ApplicationId = "143", ConfigurationPage = "local/objectanalytics/index.html" });
            state.Applications.Add(new CameraApplication { Name = "motionguard", NiceName = "Motion Guard", Version = "4.5.1", ApplicationId = "4", ConfigurationPage = "local/motionguard/index.html" });
            state.Applications.Add(new CameraApplication { Name = "metadataCollector", NiceName = "Metadata Collector", Version = "1.0.0", ConfigurationPage = string.Empty });
            state.Applications.Add(new CameraApplication { Name = "peoplecounter", NiceName = "People Counter", Version = "2.0.0", Generation = 3, ConfigurationPage = "local/peoplecounter/index.html" });
        }

        /// <summary>action=list&amp;group=A,B lists the parameters under the groups; action=update&amp;Name=value sets them.</summary>
        private static CameraResponse Param(CameraState state, CameraRequest request)
        {
            var action = request.Get("action") ?? "list";
            var text = new StringBuilder();
            if (action == "list")
            {
                var groups = (request.Get("group") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(g => StripRoot(g.Trim())).ToList();
                if (groups.Count == 0) groups.Add(string.Empty);
                foreach (var group in groups)
                {
                    var found = state.Parameters.Where(kv => group.Length == 0 || kv.Key.Equals(group, StringComparison.OrdinalIgnoreCase)
                        || kv.Key.StartsWith(group + ".", StringComparison.OrdinalIgnoreCase)).OrderBy(kv => kv.Key).ToList();
                    if (found.Count == 0)
                    {
                        text.Append("# Error: Error -1 getting param in group '" + group + "'\n");
                    }
                    found.ForEach(kv => text.Append("root." + kv.Key + "=" + kv.Value + "\n"));
                }
                return CameraResponse.Text(text.ToString());
            }
            if (action == "update")
            {
                foreach (var pair in request.QueryPairs.Where(kv => kv.Key != "action"))
                {
                    var name = StripRoot(pair.Key);
                    if (!state.Parameters.ContainsKey(name))
                    {
                        return CameraResponse.Text("# Error: Error setting '" + pair.Key + "' to '" + pair.Value + "'!\n");
                    }
                    state.Parameters[name] = pair.Value;
                }
                return CameraResponse.Text("OK\n");
            }
            return CameraResponse.Text("# Error: Unknown action '" + action + "'\n");
        }

        private static string StripRoot(string name) => name.StartsWith("root.", StringComparison.OrdinalIgnoreCase) ? name.Substring(5) : name;

        /// <summary>The applications of generation 2 as &lt;reply&gt;&lt;application .../&gt;&lt;/reply&gt;.</summary>
        private static CameraResponse ApplicationList(CameraState state, CameraRequest request)
        {
            var xml = new StringBuilder("<reply result=\"ok\">\n");
            foreach (var app in state.Applications.Where(a => a.Generation == 2))
            {
                xml.Append("  <application")
                    .Append(Attribute("Name", app.Name)).Append(Attribute("NiceName", app.NiceName))
                    .Append(Attribute("Vendor", app.Vendor)).Append(Attribute("Version", app.Version))
                    .Append(Attribute("ApplicationID", app.ApplicationId)).Append(Attribute("License", "None"))
                    .Append(Attribute("Status", app.Running ? "Running" : "Stopped"))
                    .Append(Attribute("ConfigurationPage", app.ConfigurationPage)).Append(" />\n");
            }
            return CameraResponse.Xml(xml.Append("</reply>\n").ToString());
        }

        private static string Attribute(string name, string value) => " " + name + "=\"" + SecurityElement.Escape(value ?? string.Empty) + "\"";

        /// <summary>JSON API 1.3: {"method":"list"} answers every package; anything else is an error reply.</summary>
        private static CameraResponse PackageManager(CameraState state, CameraRequest request)
        {
            if (request.Method != "POST")
            {
                return CameraResponse.Error(405, "POST a JSON request");
            }
            JObject call;
            try
            {
                call = JObject.Parse(request.BodyText);
            }
            catch (JsonException)
            {
                return CameraResponse.Json(JsonConvert.SerializeObject(new { apiVersion = "1.3", error = new { code = 4000, message = "Invalid JSON" } }));
            }
            var context = (string)call["context"];
            if ((string)call["method"] != "list")
            {
                return CameraResponse.Json(JsonConvert.SerializeObject(new { apiVersion = "1.3", context, error = new { code = 2002, message = "Method not supported: " + (string)call["method"] } }));
            }
            var data = state.Applications.Select(a => new
            {
                id = a.Name,
                versionName = a.Version,
                generation = a.Generation,
                state = a.Running ? "active" : "inactive",
                mainPage = a.ConfigurationPage
            });
            return CameraResponse.Json(JsonConvert.SerializeObject(new { apiVersion = "1.3", context, data }));
        }

        private static CameraResponse Restart(CameraState state, CameraRequest request)
        {
            state.RestartCount++;
            return CameraResponse.Text("Restarting.\n");
        }

        private static CameraResponse SettingsPage(CameraState state, CameraRequest request)
        {
            var rows = string.Concat(state.Parameters.OrderBy(kv => kv.Key)
                .Select(kv => "<tr><td>" + SecurityElement.Escape(kv.Key) + "</td><td>" + SecurityElement.Escape(kv.Value ?? string.Empty) + "</td></tr>\n"));
            return CameraResponse.Html("<html><head><title>" + SecurityElement.Escape(state.Model) + " - Device Settings</title></head><body>\n" +
                "<h1>" + SecurityElement.Escape(state.Model) + "</h1>\n<p>Serial number " + SecurityElement.Escape(state.SerialNumber) +
                ", firmware " + SecurityElement.Escape(state.FirmwareVersion) + ", restarts " + state.RestartCount + "</p>\n<table>\n" + rows + "</table>\n</body></html>\n");
        }

        /// <summary>The page of the installed application whose ConfigurationPage is the path.</summary>
        private static CameraResponse ApplicationPage(CameraState state, CameraRequest request)
        {
            var app = state.Applications.FirstOrDefault(a => !string.IsNullOrEmpty(a.ConfigurationPage)
                && string.Equals(a.ConfigurationPage.TrimStart('/'), request.Path, StringComparison.OrdinalIgnoreCase));
            if (app == null)
            {
                return CameraResponse.Error(404, "Not found: " + request.Path);
            }
            var title = SecurityElement.Escape(app.NiceName + " " + app.Version);
            return CameraResponse.Html("<html><head><title>" + title + "</title></head><body>\n<h1>" + title + "</h1>\n<p>" +
                (app.Running ? "Running" : "Stopped") + " on " + SecurityElement.Escape(state.Model) + "</p>\n</body></html>\n");
        }
    }
}
