// Stands in for the camera paths that the on-screen controls (part 004: OSCToolbarPluginInstance, OscEngine,
// CamDry, PTZ autotracking, the OSC manager) call, directly over HTTP or through the recording server's driver
// commands:
//   telvonex-cgi/com/ptz.cgi            info=1, camera=N&query=presetposcam, camera=N&gotoserverpresetno=P (moves
//                                       the camera), query=position, rfocus=N, autofocus=on, auxiliary=<command>
//                                       (wiper, speed dry, washing: counted in Auxiliary)
//   local/telvonex-onscreencontrols/onscreencontrols.cgi   the on-screen-controls JSON API: getSupportedVersions,
//                                       features (1.0), getAllFeatures (1.1), enableFeature/disableFeature (1.3),
//                                       addFeatures, removeFeatures, runFeature, getFeatureState
//   local/ptzcompass/ptzcompass.cgi     getCompassState / setCompassState
//   telvonex-cgi/opticssetup.cgi        autofocus=perform[&source=N] (older optics API)
//   telvonex-cgi/opticscontrol.cgi      getCapabilities / performAutofocus (newer optics API)
//   telvonex-cgi/temperature_alarm/getspottemperature.cgi   coordinates=x,y (0..9999) → <SpotTemperature>
//   telvonex-cgi/apidiscovery.cgi       getApiList
//   local/telvonex-ptz-autotracking/settings.fcgi   getAutotrackingState / setAutotrackingState / setAutotrackingTarget
// param.cgi (and view/param.cgi) and packagemanager.cgi are answered by DeviceBrowserHandlers/DewarpHandlers;
// this area seeds the parameters and packages 004 reads. What each model offers comes from the Models table
// below; every answer is computed from the camera's OscState (CameraState.Items[OscHandlers.Key]).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Camera
{
    /// <summary>A PTZ preset position of the stand-in camera.</summary>
    public class PtzPosition
    {
        public int Number { get; set; }
        public string Name { get; set; }
        public double Pan { get; set; }
        public double Tilt { get; set; }
        public double Zoom { get; set; }
    }

    /// <summary>The on-screen-controls state of one camera.</summary>
    public class OscState
    {
        public List<PtzPosition> Presets { get; } = new List<PtzPosition>();
        public double Pan { get; set; }
        public double Tilt { get; set; }
        public double Zoom { get; set; } = 1;
        /// <summary>The ptz.cgi commands the camera knows ("rfocus", "autofocus", ...), listed by info=1.</summary>
        public List<string> PtzCommands { get; } = new List<string>();
        /// <summary>The auxiliary commands the camera accepts (e.g. "speeddry"), and how often each ran.</summary>
        public Dictionary<string, int> Auxiliary { get; } = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        public int Focus { get; set; } = 5000;
        public int AutofocusCount { get; set; }
        /// <summary>Capabilities answered by opticscontrol.cgi; empty when the camera lacks that API.</summary>
        public List<string> OpticsCapabilities { get; } = new List<string>();
        public bool CompassEnabled { get; set; }
        /// <summary>Ambient temperature (°C) and a warm area (video coordinates 0..9999) for spot temperatures.</summary>
        public int AmbientTemperature { get; set; } = 21;
        public System.Drawing.Rectangle WarmArea { get; set; } = new System.Drawing.Rectangle(4000, 4000, 2000, 2000);
        public int WarmTemperature { get; set; } = 64;
        /// <summary>On-screen-controls API versions; empty when the camera has no on-screen-controls service.</summary>
        public List<string> OscApiVersions { get; } = new List<string>();
        /// <summary>
        /// The camera-defined feature groups (JSON as the API lists them); a group's "status" ("enabled" or
        /// "disabled") is its enabled state, changed by enableFeature/disableFeature.
        /// </summary>
        public List<JObject> FeatureGroups { get; } = new List<JObject>();
        /// <summary>Current values of the camera-defined features, by feature key (set by runFeature).</summary>
        public Dictionary<string, string> FeatureValues { get; } = new Dictionary<string, string>();
        /// <summary>Ids answered by apidiscovery.cgi.</summary>
        public List<string> Apis { get; } = new List<string>();
        public bool AutotrackingEnabled { get; set; }
        public int? AutotrackingTarget { get; set; }
    }

    public static class OscHandlers
    {
        /// <summary>CameraState.Items key of the camera's <see cref="OscState"/>.</summary>
        public const string Key = "Osc";

        public const string OscPath = "local/telvonex-onscreencontrols/onscreencontrols.cgi";

        /// <summary>What each model offers, by a part of its model name (the first match wins).</summary>
        private static readonly Dictionary<string, string[]> Models = new Dictionary<string, string[]>
        {
            { "Q6155", new[] { "ptz", "presets", "washer", "speeddry", "ptzfocus", "compass", "autotracking", "osc" } },
            { "Q86", new[] { "ptz", "presets", "wiper", "osc" } },
            { "M3058", new[] { "opticssetup", "osc" } },
            { "P3807", new[] { "opticscontrol", "thermal", "osc" } },
        };

        public static OscState Get(CameraState state) => (OscState)state.Items[Key];

        public static void Register()
        {
            CameraServer.AddInitializer(Seed);
            CameraServer.Register("telvonex-cgi/com/ptz.cgi", Ptz);
            CameraServer.Register(OscPath, Osc);
            CameraServer.Register("local/ptzcompass/ptzcompass.cgi", Compass);
            CameraServer.Register("telvonex-cgi/opticssetup.cgi", OpticsSetup);
            CameraServer.Register("telvonex-cgi/opticscontrol.cgi", OpticsControl);
            CameraServer.Register("telvonex-cgi/temperature_alarm/getspottemperature.cgi", SpotTemperature);
            CameraServer.Register("telvonex-cgi/apidiscovery.cgi", ApiDiscovery);
            CameraServer.Register("local/telvonex-ptz-autotracking/settings.fcgi", Autotracking);
        }

        #region seed

        private static void Seed(CameraState state)
        {
            var osc = new OscState();
            state.Items[Key] = osc;
            if (!string.Equals(state.Brand, "Telvonex", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            var offers = new HashSet<string>(Models.Where(m => (state.Model ?? string.Empty).Contains(m.Key)).Select(m => m.Value).FirstOrDefault() ?? new string[0]);
            var p = state.Parameters;
            p["Brand.ProdShortName"] = state.Model;
            p["Properties.PackageManager.PackageManager"] = "yes";
            p["Properties.PTZ.PTZ"] = offers.Contains("ptz") ? "yes" : "no";
            p["Properties.PTZ.DigitalPTZ"] = offers.Contains("ptz") ? "no" : "yes";
            p["Properties.TemperatureAlarm.TemperatureDetection"] = offers.Contains("thermal") ? "yes" : "no";
            if (offers.Contains("thermal")) p["ImageSource.I0.Sensor.IrAlarm.TemperatureScale"] = "C";
            p["Properties.ImageSource.OpticsSetup.Focus"] = offers.Contains("opticssetup") ? "yes" : "no";
            if (offers.Contains("presets"))
            {
                p["Properties.API.PTZ.Presets.Version"] = "2.00";
                osc.Presets.Add(new PtzPosition { Number = 1, Name = "Home", Pan = 0, Tilt = 0, Zoom = 1 });
                osc.Presets.Add(new PtzPosition { Number = 2, Name = "Entrance", Pan = 45.5, Tilt = -10, Zoom = 3 });
                osc.Presets.Add(new PtzPosition { Number = 3, Name = "Parking lot", Pan = -120, Tilt = -25, Zoom = 2 });
            }
            if (offers.Contains("washer"))
            {
                p["PTZ.UserAdv.U1.NozzlePosition"] = "true";
                osc.Auxiliary["tt:WashingProcedure"] = 0;
            }
            if (offers.Contains("speeddry")) osc.Auxiliary["speeddry"] = 0;
            if (offers.Contains("wiper")) osc.Auxiliary["tt:Wiper|Timed"] = 0;
            if (offers.Contains("ptzfocus")) osc.PtzCommands.AddRange(new[] { "rfocus", "autofocus" });
            if (offers.Contains("opticscontrol")) osc.OpticsCapabilities.AddRange(new[] { "calibrateFocus", "setFocus", "setZoom" });
            if (offers.Contains("compass"))
            {
                state.Applications.Add(new CameraApplication { Name = "ptzcompass", NiceName = "PTZ Compass", Version = "1.2.0", Generation = 3 });
            }
            if (offers.Contains("autotracking")) osc.Apis.Add("ptz-autotracking");
            if (offers.Contains("osc"))
            {
                osc.OscApiVersions.AddRange(new[] { "1.0", "1.1", "1.3" });
                osc.FeatureGroups.AddRange(DefaultFeatureGroups());
                osc.FeatureValues["irIllumination"] = "off";
                osc.FeatureValues["zoomSpeed"] = "50";
                osc.FeatureValues["overlayText"] = string.Empty;
                osc.FeatureValues["defog"] = "off";
            }
        }

        /// <summary>
        /// The features every camera with the on-screen-controls service defines: each runs through runFeature on
        /// the same endpoint (templates have no digits besides the parameter places) and reads its state with
        /// getFeatureState.
        /// </summary>
        private static IEnumerable<JObject> DefaultFeatureGroups()
        {
            JObject Fixed(string key, string value) => new JObject { ["key"] = key, ["type"] = "fixed", ["value"] = value };
            JObject Feature(string name, string niceName, string info, JObject parameters) => new JObject
            {
                ["user"] = new JArray("operator", "admin"),
                ["name"] = name,
                ["niceName"] = niceName,
                ["info"] = info,
                ["requestType"] = "POST",
                ["requestPayload"] = "JSON",
                ["requestURL"] = OscPath,
                ["response"] = false,
                ["parameters"] = parameters,
                ["jsonTemplate"] = "{\"method\":\"runFeature\",\"params\":{1,2}}",
            };
            JObject State(string niceName, string value) => new JObject { ["niceName"] = niceName, ["value"] = value, ["match"] = value, ["path"] = "data.value" };

            yield return new JObject
            {
                ["name"] = "image",
                ["niceName"] = "Image",
                ["status"] = "enabled",
                ["featureGroups"] = new JArray(),
                ["features"] = new JArray(
                    Feature("irIllumination", "IR illumination", "turn the IR illumination on or off", new JObject
                    {
                        ["feature"] = Fixed("feature", "irIllumination"),
                        ["value"] = new JObject
                        {
                            ["key"] = "value",
                            ["type"] = "toggleState",
                            ["currentState"] = new JObject
                            {
                                ["url"] = OscPath,
                                ["requestType"] = "POST",
                                ["requestPayload"] = "JSON",
                                ["body"] = "{\"apiVersion\":\"1.0\",\"method\":\"getFeatureState\",\"params\":{\"feature\":\"irIllumination\"}}",
                                ["states"] = new JArray(State("Turn IR illumination on", "on"), State("Turn IR illumination off", "off")),
                            },
                        },
                    }),
                    Feature("overlayText", "Text overlay", "text shown on the image (up to 16 letters, digits or spaces)", new JObject
                    {
                        ["feature"] = Fixed("feature", "overlayText"),
                        ["value"] = new JObject { ["key"] = "value", ["type"] = "string", ["niceName"] = "Text", ["jsonVariableFormat"] = "string" },
                    }),
                    Feature("defog", "Defog", "the defog mode", new JObject
                    {
                        ["feature"] = Fixed("feature", "defog"),
                        ["value"] = new JObject
                        {
                            ["key"] = "value", ["type"] = "multiOptions", ["niceName"] = "Mode", ["jsonVariableFormat"] = "string",
                            ["values"] = new JArray(new JObject { ["value"] = "off", ["niceName"] = "Off" }, new JObject { ["value"] = "auto", ["niceName"] = "Automatic" }, new JObject { ["value"] = "on", ["niceName"] = "On" }),
                        },
                    })),
            };
            yield return new JObject
            {
                ["name"] = "ptz",
                ["niceName"] = "PTZ",
                ["status"] = "enabled",
                ["featureGroups"] = new JArray(),
                ["features"] = new JArray(
                    Feature("zoomSpeed", "Zoom speed", "the speed of zoom moves", new JObject
                    {
                        ["feature"] = Fixed("feature", "zoomSpeed"),
                        ["value"] = new JObject { ["key"] = "value", ["type"] = "range", ["niceName"] = "Speed", ["min"] = "1", ["max"] = "100", ["step"] = "1", ["defaultValue"] = "50", ["jsonVariableFormat"] = "integer" },
                    })),
            };
        }

        #endregion

        #region ptz.cgi

        private static CameraResponse Ptz(CameraState state, CameraRequest request)
        {
            var osc = Get(state);
            if (!string.Equals(state.Parameters.TryGetValue("Properties.PTZ.PTZ", out var ptz) ? ptz : "no", "yes", StringComparison.OrdinalIgnoreCase))
            {
                return CameraResponse.Error(400, "Error: PTZ is not supported");
            }
            string value;
            if (request.Get("info") != null)
            {
                var lines = new List<string> { "Available commands:", "info=1", "query=presetposcam|position", "gotoserverpresetno=<int>", "auxiliary=<string>" };
                if (osc.PtzCommands.Contains("rfocus")) lines.Add("rfocus=<int>");
                if (osc.PtzCommands.Contains("autofocus")) lines.Add("autofocus=on|off");
                return CameraResponse.Text(string.Join("\n", lines) + "\n");
            }
            if (request.Get("query") == "presetposcam")
            {
                return CameraResponse.Text(string.Concat(osc.Presets.OrderBy(x => x.Number).Select(x => "presetposno" + x.Number + "=" + x.Name + "\n")));
            }
            if (request.Get("query") == "position")
            {
                return CameraResponse.Text(string.Format(CultureInfo.InvariantCulture, "pan={0}\ntilt={1}\nzoom={2}\n", osc.Pan, osc.Tilt, osc.Zoom));
            }
            if ((value = request.Get("gotoserverpresetno")) != null)
            {
                var preset = osc.Presets.FirstOrDefault(x => x.Number.ToString(CultureInfo.InvariantCulture) == value);
                if (preset == null) return CameraResponse.Error(400, "Error: no preset position " + value);
                osc.Pan = preset.Pan; osc.Tilt = preset.Tilt; osc.Zoom = preset.Zoom;
                return CameraResponse.Text(string.Empty);
            }
            if ((value = request.Get("auxiliary")) != null)
            {
                if (!osc.Auxiliary.ContainsKey(value)) return CameraResponse.Error(400, "Error: auxiliary command not supported: " + value);
                osc.Auxiliary[value]++;
                return CameraResponse.Text(string.Empty);
            }
            if ((value = request.Get("rfocus")) != null && osc.PtzCommands.Contains("rfocus"))
            {
                osc.Focus = Math.Max(1, Math.Min(9999, osc.Focus + int.Parse(value, CultureInfo.InvariantCulture)));
                return CameraResponse.Text(string.Empty);
            }
            if (request.Get("autofocus") != null && osc.PtzCommands.Contains("autofocus"))
            {
                osc.AutofocusCount++;
                return CameraResponse.Text(string.Empty);
            }
            return CameraResponse.Error(400, "Error: unknown or unsupported command: " + request.Query);
        }

        #endregion

        #region on-screen-controls JSON API

        private static CameraResponse OscReply(string apiVersion, string method, JToken data, int errorCode = 0, string errorMsg = null)
        {
            var reply = new JObject { ["apiVersion"] = apiVersion ?? "1.0", ["context"] = "OSC SDK", ["method"] = method };
            if (errorCode != 0) reply["error"] = new JObject { ["errorCode"] = errorCode, ["errorMsg"] = errorMsg };
            else reply["data"] = data ?? new JObject();
            return CameraResponse.Json(reply.ToString(Formatting.None));
        }

        private static CameraResponse Osc(CameraState state, CameraRequest request)
        {
            var osc = Get(state);
            if (osc.OscApiVersions.Count == 0) return CameraResponse.Error(404, "Not found: " + request.Path);
            if (request.Method != "POST") return CameraResponse.Error(405, "POST a JSON request");
            JObject call;
            try { call = JObject.Parse(request.BodyText); }
            catch (JsonException) { return OscReply("1.0", null, null, 2003, "Invalid JSON"); }
            var method = (string)call["method"];
            var version = (string)call["apiVersion"];
            var args = call["params"] as JObject ?? new JObject();
            if (version != null && !osc.OscApiVersions.Contains(version)) return OscReply(version, method, null, 2004, "Unsupported API version " + version);
            var name = (string)args["name"];
            var group = name == null ? null : osc.FeatureGroups.FirstOrDefault(g => (string)g["name"] == name);
            switch (method)
            {
                case "getSupportedVersions":
                    return OscReply(version, method, new JObject { ["apiVersions"] = new JArray(osc.OscApiVersions) });
                case "features":
                    if (!string.Equals((string)args["locale"], "en-us", StringComparison.OrdinalIgnoreCase)) return OscReply(version, method, null, 2002, "The given locale is not supported.");
                    return OscReply(version, method, new JObject { ["featureDescription"] = Description(osc, false) });
                case "getAllFeatures":
                    return OscReply(version, method, new JObject { ["en-us"] = Description(osc, (bool?)args["showDisabled"] ?? false) });
                case "enableFeature":
                case "disableFeature":
                    if (group == null) return OscReply(version, method, null, 1003, "No feature group " + name);
                    group["status"] = method == "enableFeature" ? "enabled" : "disabled";
                    return OscReply(version, method, null);
                case "addFeatures":
                    var added = args["featureDescription"] as JObject;
                    if (added == null || string.IsNullOrEmpty((string)added["name"])) return OscReply(version, method, null, 1003, "featureDescription with a name is required");
                    osc.FeatureGroups.RemoveAll(g => (string)g["name"] == (string)added["name"]);
                    added["status"] = added["status"] ?? "enabled";
                    osc.FeatureGroups.Add(added);
                    return OscReply(version, method, null);
                case "removeFeatures":
                    if (group == null) return OscReply(version, method, null, 1003, "No feature group " + name);
                    osc.FeatureGroups.Remove(group);
                    return OscReply(version, method, null);
                case "runFeature":
                    return RunFeature(osc, version, args);
                case "getFeatureState":
                    var key = (string)args["feature"];
                    if (key == null || !osc.FeatureValues.ContainsKey(key)) return OscReply(version, method, null, 1003, "No feature " + key);
                    return OscReply(version, method, new JObject { ["feature"] = key, ["value"] = osc.FeatureValues[key] });
                default:
                    return OscReply(version, method, null, 1003, "Method not supported: " + method);
            }
        }

        /// <summary>The enabled groups (all groups with their status when showDisabled), without the status field otherwise.</summary>
        private static JObject Description(OscState osc, bool showDisabled)
        {
            var groups = osc.FeatureGroups.Where(g => showDisabled || (string)g["status"] != "disabled").Select(g =>
            {
                var copy = (JObject)g.DeepClone();
                if (!showDisabled) copy.Remove("status");
                return copy;
            });
            return new JObject { ["featureGroups"] = new JArray(groups), ["features"] = new JArray() };
        }

        /// <summary>Checks the value against the feature's own rules and keeps it; a wrong value is an error reply.</summary>
        private static CameraResponse RunFeature(OscState osc, string version, JObject args)
        {
            const string method = "runFeature";
            var key = (string)args["feature"];
            var value = args["value"]?.ToString(Formatting.None).Trim('"');
            if (key == null || !osc.FeatureValues.ContainsKey(key)) return OscReply(version, method, null, 1003, "No feature " + key);
            if (!osc.FeatureGroups.Where(g => (string)g["status"] != "disabled").SelectMany(g => g["features"]).Any(f => (string)f["name"] == key))
            {
                return OscReply(version, method, null, 1003, "Feature " + key + " is disabled");
            }
            bool valid;
            switch (key)
            {
                case "irIllumination": valid = value == "on" || value == "off"; break;
                case "defog": valid = value == "off" || value == "auto" || value == "on"; break;
                case "zoomSpeed": valid = int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var speed) && speed >= 1 && speed <= 100; break;
                case "overlayText": valid = value != null && value.Length <= 16 && value.All(c => char.IsLetterOrDigit(c) || c == ' '); break;
                default: valid = value != null; break;
            }
            if (!valid) return OscReply(version, method, null, 1003, "Invalid value '" + value + "' for " + key);
            osc.FeatureValues[key] = value;
            return OscReply(version, method, new JObject { ["feature"] = key, ["value"] = value });
        }

        #endregion

        #region compass, optics, temperature

        private static JObject ParseCall(CameraRequest request)
        {
            try { return JObject.Parse(request.BodyText); }
            catch (JsonException) { return null; }
        }

        private static CameraResponse JsonReply(JObject call, JToken data, int errorCode = 0, string message = null)
        {
            var reply = new JObject { ["apiVersion"] = call?["apiVersion"] ?? "1.0", ["context"] = call?["context"], ["method"] = call?["method"] };
            if (errorCode != 0) reply["error"] = new JObject { ["code"] = errorCode, ["message"] = message };
            else reply["data"] = data ?? new JObject();
            return CameraResponse.Json(reply.ToString(Formatting.None));
        }

        private static CameraResponse Compass(CameraState state, CameraRequest request)
        {
            var osc = Get(state);
            if (!state.Applications.Any(a => a.Name == "ptzcompass" && a.Running)) return CameraResponse.Error(404, "Not found: " + request.Path);
            var call = ParseCall(request);
            switch ((string)call?["method"])
            {
                case "getCompassState":
                    return JsonReply(call, new JObject { ["enabled"] = osc.CompassEnabled });
                case "setCompassState":
                    var enabled = call["params"]?["enabled"];
                    if (enabled == null || enabled.Type != JTokenType.Boolean) return JsonReply(call, null, 2003, "params.enabled must be true or false");
                    osc.CompassEnabled = (bool)enabled;
                    return JsonReply(call, new JObject { ["enabled"] = osc.CompassEnabled });
                default:
                    return JsonReply(call, null, 2002, "Method not supported: " + (string)call?["method"]);
            }
        }

        private static CameraResponse OpticsSetup(CameraState state, CameraRequest request)
        {
            var osc = Get(state);
            if (state.Parameters.TryGetValue("Properties.ImageSource.OpticsSetup.Focus", out var focus) && focus == "yes" && request.Get("autofocus") == "perform")
            {
                var source = request.Get("source") ?? "1";
                if (source != "1") return CameraResponse.Text("# Error: invalid source " + source + "\n");
                osc.AutofocusCount++;
                return CameraResponse.Text("OK\n");
            }
            return CameraResponse.Text("# Error: unsupported request\n");
        }

        private static CameraResponse OpticsControl(CameraState state, CameraRequest request)
        {
            var osc = Get(state);
            var call = ParseCall(request);
            if (osc.OpticsCapabilities.Count == 0) return JsonReply(call, null, 2002, "Method not supported: " + (string)call?["method"]);
            switch ((string)call?["method"])
            {
                case "getCapabilities":
                    return JsonReply(call, new JObject { ["optics"] = new JArray(new JObject { ["opticsId"] = "0", ["capabilities"] = new JArray(osc.OpticsCapabilities) }) });
                case "performAutofocus":
                    var ids = (call["params"]?["optics"] as JArray)?.Select(o => (string)o["opticsId"]).ToList() ?? new List<string>();
                    if (ids.Count == 0 || ids.Any(i => i != "0")) return JsonReply(call, null, 2004, "Invalid opticsId");
                    osc.AutofocusCount++;
                    return JsonReply(call, new JObject());
                default:
                    return JsonReply(call, null, 2002, "Method not supported: " + (string)call?["method"]);
            }
        }

        private static CameraResponse SpotTemperature(CameraState state, CameraRequest request)
        {
            var osc = Get(state);
            if (!state.Parameters.TryGetValue("Properties.TemperatureAlarm.TemperatureDetection", out var detection) || detection != "yes")
            {
                return CameraResponse.Error(404, "Not found: " + request.Path);
            }
            var xy = (request.Get("coordinates") ?? string.Empty).Split(',');
            if (xy.Length != 2 || !int.TryParse(xy[0], out var x) || !int.TryParse(xy[1], out var y) || x < 0 || y < 0 || x > 9999 || y > 9999)
            {
                return CameraResponse.Xml("<SpotTemperatureResponse><Error>Invalid coordinates</Error></SpotTemperatureResponse>");
            }
            var celsius = osc.WarmArea.Contains(x, y) ? osc.WarmTemperature : osc.AmbientTemperature;
            var value = state.Parameters.TryGetValue("ImageSource.I0.Sensor.IrAlarm.TemperatureScale", out var scale) && scale == "F" ? celsius * 9 / 5 + 32 : celsius;
            return CameraResponse.Xml("<SpotTemperatureResponse><SpotTemperature>" + value + "</SpotTemperature></SpotTemperatureResponse>");
        }

        #endregion

        #region api discovery, autotracking

        private static CameraResponse ApiDiscovery(CameraState state, CameraRequest request)
        {
            var call = ParseCall(request);
            if ((string)call?["method"] != "getApiList") return JsonReply(call, null, 2002, "Method not supported: " + (string)call?["method"]);
            var list = new JArray(Get(state).Apis.Select(id => new JObject { ["id"] = id, ["version"] = "1.0", ["name"] = id }));
            return JsonReply(call, new JObject { ["apiList"] = list });
        }

        private static CameraResponse Autotracking(CameraState state, CameraRequest request)
        {
            var osc = Get(state);
            if (!osc.Apis.Contains("ptz-autotracking")) return CameraResponse.Error(404, "Not found: " + request.Path);
            var call = ParseCall(request);
            var args = call?["params"] as JObject ?? new JObject();
            switch ((string)call?["method"])
            {
                case "getAutotrackingState":
                    return JsonReply(call, new JObject { ["enabled"] = osc.AutotrackingEnabled, ["targetId"] = osc.AutotrackingTarget });
                case "setAutotrackingState":
                    if (args["enabled"]?.Type != JTokenType.Boolean) return JsonReply(call, null, 2003, "params.enabled must be true or false");
                    osc.AutotrackingEnabled = (bool)args["enabled"];
                    if (!osc.AutotrackingEnabled) osc.AutotrackingTarget = null;
                    return JsonReply(call, new JObject { ["enabled"] = osc.AutotrackingEnabled });
                case "setAutotrackingTarget":
                    if (!osc.AutotrackingEnabled) return JsonReply(call, null, 2005, "Autotracking is off");
                    if (args["targetId"]?.Type != JTokenType.Integer) return JsonReply(call, null, 2003, "params.targetId must be a number");
                    osc.AutotrackingTarget = (int)args["targetId"];
                    return JsonReply(call, new JObject { ["targetId"] = osc.AutotrackingTarget });
                default:
                    return JsonReply(call, null, 2002, "Method not supported: " + (string)call?["method"]);
            }
        }

        #endregion
    }
}
