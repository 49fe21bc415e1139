// Stand-in for the management server's configuration API (continued): how the item tree is built from the
// site file, and the methods the product invokes, each doing its change on the tree.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VideoOS.ConfigurationAPI;

namespace VideoOS.Platform.Proxy.ConfigApi
{
    internal partial class ConfigurationTree
    {
        private static readonly string[] DeviceTypes = { "Camera", "Microphone", "Speaker", "Metadata", "InputEvent" };

        /// <summary>Security namespaces and their permissions (set per role by ChangeOverallSecurityPermissions).</summary>
        private static readonly Dictionary<string, string[]> SecurityNamespaces = new Dictionary<string, string[]>
        {
            { "Cameras", new[] { "GENERIC_READ", "VIEW_LIVE", "PLAYBACK", "EXPORT", "PTZ_CONTROL", "AUX_COMMANDS" } },
            { "Hardware", new[] { "GENERIC_READ", "HARDWARECOMMAND", "READ_PASSWORD" } },
            { "Microphones", new[] { "GENERIC_READ", "LISTEN_LIVE", "PLAYBACK" } },
            { "Metadata", new[] { "GENERIC_READ", "LIVE", "PLAYBACK" } }
        };

        /// <summary>Rule actions and their parameters.</summary>
        private static readonly Dictionary<string, string[]> RuleActions = new Dictionary<string, string[]>
        {
            { "StartRecording", new[] { "DeviceIds" } },
            { "StopRecording", new string[0] },
            { "StartFeed", new[] { "DeviceIds" } },
            { "StopFeed", new string[0] }
        };

        /// <summary>
        /// Only the site file feeds this build. Apart from AddRole, which also adds the role to the
        /// site, every change a method makes exists only in this tree.
        /// ConfigurationServiceHost.CurrentTree builds a new tree whenever the current site
        /// changes, so those changes are gone after a switch, even when the process later switches
        /// back to the same site. A real management server keeps its configuration between
        /// connections.
        /// </summary>
        public ConfigurationTree(StubSite site)
        {
            Site = site;
            Build();
        }

        #region Build

        private Node N(Node parent, string path, string itemType, string displayName, string parentPath = null)
        {
            return Add(parent, new Node { Path = path, ItemType = itemType, DisplayName = displayName, ParentPath = parentPath ?? parent?.Path });
        }

        private Node Folder(Node owner, string itemType, string displayName)
        {
            return N(owner, owner.Path == "/" ? "/" + itemType : owner.Path + "/" + itemType, itemType, displayName, owner.Path);
        }

        private void Build()
        {
            var ms = Site.ManagementServer;
            Root = N(null, "/", "System", ms.Name ?? "Management Server", "");
            Root.Properties.Add(Fixed("Name", ms.Name));
            Root.Properties.Add(Fixed("Id", ms.Id.ToString()));
            Root.Properties.Add(Fixed("Version", Site.ProductVersion));

            var rsFolder = Folder(Root, "RecordingServerFolder", "Recording servers");
            var groupFolder = Folder(Root, "CameraGroupFolder", "Camera groups");
            var tpFolder = Folder(Root, "TimeProfileFolder", "Time profiles");
            var ruleFolder = Folder(Root, "RuleFolder", "Rules");
            var roleFolder = Folder(Root, "RoleFolder", "Roles");
            var userFolder = Folder(Root, "BasicUserFolder", "Basic users");

            var cameras = new List<Node>();
            foreach (var rs in Site.RecordingServers)
            {
                var rsNode = N(rsFolder, $"RecordingServer[{rs.Id}]", "RecordingServer", rs.Name);
                rsNode.Properties.Add(P("Name", rs.Name, "String", "Name"));
                rsNode.Properties.Add(Fixed("Id", rs.Id.ToString()));
                rsNode.Properties.Add(Fixed("HostName", rs.HostName));
                rsNode.Properties.Add(Fixed("PortNumber", rs.Port.ToString(CultureInfo.InvariantCulture)));
                var hwFolder = Folder(rsNode, "HardwareFolder", "Hardware");
                var storageFolder = Folder(rsNode, "StorageFolder", "Storages");
                // The recording server keeps its default storage on this computer's disk (the site's servers run here).
                var diskPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MediaDatabase");
                // This storage, the "All cameras" group and the two default rules take a fresh
                // Guid on every build, so their paths differ each time a tree is built. On a real
                // management server an item keeps the same id across connections.
                var storage = AddStorageNode(storageFolder, "Local default", "Default storage", diskPath, "10080", "500000", "False");
                storage["IsDefault"] = "True";

                foreach (var hw in Site.Hardware.Where(h => h.RecordingServerId == rs.Id))
                    cameras.AddRange(BuildHardware(hwFolder, hw, storage.Path));
            }

            var allCameras = N(groupFolder, $"CameraGroup[{Guid.NewGuid()}]", "CameraGroup", "All cameras");
            allCameras["Name"] = "All cameras";
            var groupCameras = Folder(allCameras, "CameraFolder", "Cameras");
            groupCameras.Children.AddRange(cameras);

            foreach (var role in Site.Roles)
                BuildRole(roleFolder, role.Id, role.Name, role.Description, role.Users);
            foreach (var user in Site.Users.Where(u => u.Type == "Basic"))
                BuildUser(userFolder, "BasicUser", user);

            foreach (var (name, type) in new[] { ("Default Start Feed Rule", "Event"), ("Default Record on Motion Rule", "Event") })
            {
                var rule = N(ruleFolder, $"Rule[{Guid.NewGuid()}]", "Rule", name);
                rule.Properties.Add(P("Name", name, "String", "Name"));
                rule.Properties.Add(P("Description", "", "String", "Description"));
                rule.Properties.Add(Fixed("StartRuleType", type));
            }
        }

        private static Property Fixed(string key, string value)
        {
            var p = P(key, value, "String", key);
            p.IsSettable = false;
            return p;
        }

        /// <summary>
        /// Every hardware item gets the same fixed driver settings page (HTTPS and authentication
        /// fields), whatever its model. On a real server the settings a hardware item offers come
        /// from its device driver.
        /// </summary>
        private IEnumerable<Node> BuildHardware(Node hwFolder, StubHardware hw, string storagePath)
        {
            var node = N(hwFolder, $"Hardware[{hw.Id}]", "Hardware", hw.Name);
            node.Enabled = hw.Enabled;
            node.Properties.Add(P("Name", hw.Name, "String", "Name"));
            node.Properties.Add(P("Description", "", "String", "Description"));
            node.Properties.Add(P("Address", hw.Address, "String", "Address"));
            node.Properties.Add(P("UserName", hw.UserName, "String", "User name"));
            node.Properties.Add(Fixed("Model", hw.Model));
            node.Properties.Add(Fixed("Id", hw.Id.ToString()));

            var camFolder = Folder(node, "CameraFolder", "Cameras");
            var micFolder = Folder(node, "MicrophoneFolder", "Microphones");
            Folder(node, "SpeakerFolder", "Speakers");
            var metaFolder = Folder(node, "MetadataFolder", "Metadata");
            Folder(node, "InputEventFolder", "Inputs");
            var settingsFolder = Folder(node, "HardwareDriverSettingsFolder", "Settings");
            var settings = N(settingsFolder, $"HardwareDriverSettings[{hw.Id}]", "HardwareDriverSettings", "Settings", node.Path);
            var page = Page(settings, "HardwareDriverSettings", "Settings");
            string K(string name) => $"hardware/{name}/{hw.Id}";
            page.Properties.Add(Fixed(K("DetectedModelName"), hw.Model)); page.Properties.Last().DisplayName = "Model name";
            page.Properties.Add(Fixed(K("MacAddress"), (hw.MacAddress ?? hw.SerialNumber ?? "").Replace(":", ""))); page.Properties.Last().DisplayName = "MAC address";
            page.Properties.Add(Fixed(K("FirmwareVersion"), hw.FirmwareVersion)); page.Properties.Last().DisplayName = "Firmware version";
            page.Properties.Add(P(K("HTTPSEnabled"), "no", "Enum", "HTTPS enabled", "yes", "no"));
            page.Properties.Add(Range(P(K("HTTPSPort"), "443", "Int", "HTTPS port"), "1", "65535"));
            page.Properties.Add(P(K("AuthenticationType"), "Digest", "Enum", "Authentication type", "Basic", "Digest"));

            var devices = new List<Node>();
            foreach (var cam in Site.CamerasOf(hw.Id))
            {
                var c = Device(camFolder, "Camera", cam, node.Path, storagePath);
                CameraSettings(c, cam);
                devices.Add(c);
            }
            foreach (var mic in Site.MicrophonesOf(hw.Id))
            {
                var m = Device(micFolder, "Microphone", mic, node.Path, storagePath);
                var p = Page(DriverSettings(m, mic.Id), "DeviceDriverSettings", "General");
                p.Properties.Add(P($"device:0/Encoding/{mic.Id}", "G711", "Enum", "Encoding", "G711", "G726", "AAC"));
            }
            foreach (var meta in Site.MetadataOf(hw.Id))
            {
                var m = Device(metaFolder, "Metadata", meta, node.Path, storagePath);
                var p = Page(DriverSettings(m, meta.Id), "Stream", "Metadata stream");
                p.Properties.Add(P($"stream:0/MetadataAnalytics/{meta.Id}", "no", "Enum", "Analytics data", "yes", "no"));
                p.Properties.Add(P($"stream:0/MetadataEvents/{meta.Id}", "no", "Enum", "Events", "yes", "no"));
            }
            return devices;
        }

        private Node Device(Node folder, string itemType, StubDevice device, string hardwarePath, string storagePath)
        {
            var d = N(folder, $"{itemType}[{device.Id}]", itemType, device.Name, hardwarePath);
            d.Enabled = device.Enabled;
            d.Properties.Add(P("Name", device.Name, "String", "Name"));
            d.Properties.Add(P("Description", "", "String", "Description"));
            d.Properties.Add(Fixed("Id", device.Id.ToString()));
            d.Properties.Add(Fixed("Channel", device.Channel.ToString(CultureInfo.InvariantCulture)));
            d.Properties.Add(P("RecordingEnabled", "True", "Boolean", "Recording enabled"));
            d.Properties.Add(Fixed("RecordingStorage", storagePath));
            // Every device has a map position and coverage (camera, microphone, speaker, metadata, input).
            d.Properties.Add(Range(P("CoverageDirection", "0", "Double", "Direction"), "0", "1"));
            d.Properties.Add(Range(P("CoverageDepth", "0", "Double", "Depth"), "0", "100000"));
            d.Properties.Add(Range(P("CoverageFieldOfView", "0", "Double", "Field of view"), "0", "1"));
            d.Properties.Add(P("GisPoint", "POINT EMPTY", "String", "Position"));
            return d;
        }

        private Node DriverSettings(Node device, Guid id)
        {
            var folder = Folder(device, "DeviceDriverSettingsFolder", "Settings");
            return N(folder, $"DeviceDriverSettings[{id}]", "DeviceDriverSettings", "Settings", device.Path);
        }

        /// <summary>A settings page kept inside its settings item, sharing its path.</summary>
        private static Node Page(Node settings, string itemType, string displayName)
        {
            var page = new Node { Path = settings.Path, ParentPath = settings.Path, ItemType = itemType, DisplayName = displayName };
            settings.Embedded.Add(page);
            return page;
        }

        private void CameraSettings(Node camera, StubCamera cam)
        {
            // Every camera gets the same General and Image pages and exactly two video streams
            // with the same fields, whatever its model. On a real server the settings pages and
            // the number of streams come from the camera's driver.
            var settings = DriverSettings(camera, cam.Id);
            var general = Page(settings, "DeviceDriverSettings", "General");
            general.Properties.Add(P($"device:0.0/Rotation/{cam.Id}", "0", "Enum", "Rotation", "0", "90", "180", "270"));
            general.Properties.Add(P($"device:0.0/LensType/{cam.Id}", cam.Lens, "String", "Lens"));
            var image = Page(settings, "DeviceDriverSettings", "Image");
            image.Properties.Add(Range(P($"device:0.0/Brightness/{cam.Id}", "50", "Int", "Brightness"), "0", "100"));
            image.Properties.Add(P($"device:0.0/WhiteBalance/{cam.Id}", "auto", "Enum", "White balance", "auto", "hold", "indoor", "outdoor"));
            for (int n = 1; n <= 2; n++)
            {
                var s = Page(settings, "Stream", $"Video stream {n}");
                string K(string name) => $"stream:0.0.{n - 1}/{name}/{cam.Id}";
                s.Properties.Add(P(K("Codec"), "H264", "Enum", "Codec", "H264", "H265", "JPEG", "MPEG4"));
                s.Properties.Add(Range(P(K("FPS"), (n == 1 ? cam.FramesPerSecond : Math.Min(cam.FramesPerSecond, 5)).ToString(CultureInfo.InvariantCulture), "Double", "Frames per second"), "0.0001", "60"));
                s.Properties.Add(P(K("Resolution"), n == 1 ? "1920x1080" : "640x360", "Resolution", "Resolution"));
                s.Properties.Add(Range(P(K("Compression"), "30", "Int", "Compression"), "0", "100"));
                s.Properties.Add(Range(P(K("MaxGOPSize"), "32", "Int", "Max. GOP size"), "1", "1023"));
                s.Properties.Add(P(K("ControlMode"), "VariableBitRate", "Enum", "Bitrate control mode", "AverageBitRate", "VariableBitRate", "ConstantBitRate", "MaximumBitRate"));
                s.Properties.Add(Range(P(K("TargetBitrate"), "2000", "Int", "Target bitrate"), "0", "50000"));
                s.Properties.Add(Range(P(K("MaxBitrate"), "0", "Int", "Max. bitrate"), "0", "50000"));
                s.Properties.Add(P(K("ZStrength"), "low", "Enum", "Zipstream strength", "off", "low", "medium", "high", "higher", "extreme"));
                s.Properties.Add(P(K("ZGopMode"), "fixed", "Enum", "Zipstream GOP mode", "fixed", "dynamic"));
                s.Properties.Add(P(K("ZFpsMode"), "fixed", "Enum", "Zipstream FPS mode", "fixed", "dynamic"));
                s.Properties.Add(Range(P(K("ZGopLength"), "300", "Int", "Zipstream max. GOP length"), "1", "1200"));
                s.Properties.Add(P(K("IncludeDate"), "no", "Enum", "Include Date", "yes", "no"));
                s.Properties.Add(P(K("IncludeTime"), "no", "Enum", "Include Time", "yes", "no"));
            }

            var streamFolder = Folder(camera, "StreamFolder", "Streams");
            var streams = N(streamFolder, $"Stream[{cam.Id}]", "Stream", "Streams", camera.Path);
            AddStreamUsage(streams, "Video stream 1", true, true);
        }

        private static Node AddStreamUsage(Node streams, string name, bool live, bool record)
        {
            var usage = Page(streams, "StreamUsageChildItem", name);
            usage.Properties.Add(P("Name", name, "String", "Name"));
            usage.Properties.Add(P("LiveDefault", live ? "True" : "False", "Boolean", "Default live stream"));
            usage.Properties.Add(P("Record", record ? "True" : "False", "Boolean", "Recording stream"));
            return usage;
        }

        private Node AddStorageNode(Node folder, string name, string description, string diskPath, string retainMinutes, string maxSize, string signing)
        {
            var s = N(folder, $"Storage[{Guid.NewGuid()}]", "Storage", name, folder.ParentPath);
            s.Properties.Add(P("Name", name, "String", "Name"));
            s.Properties.Add(P("Description", description ?? "", "String", "Description"));
            s.Properties.Add(Fixed("DiskPath", diskPath));
            s.Properties.Add(Range(P("RetainMinutes", retainMinutes, "Int", "Retention time (minutes)"), "1", int.MaxValue.ToString(CultureInfo.InvariantCulture)));
            s.Properties.Add(Range(P("MaxSize", maxSize, "Int", "Maximum size (MB)"), "1", int.MaxValue.ToString(CultureInfo.InvariantCulture)));
            s.Properties.Add(P("Signing", signing, "Boolean", "Signing"));
            s.Properties.Add(Fixed("IsDefault", "False"));
            s.Properties.Add(Fixed("Id", new ConfigurationItemPath(s.Path).Id));
            return s;
        }

        private Node BuildRole(Node roleFolder, Guid id, string name, string description, IEnumerable<string> users)
        {
            var role = N(roleFolder, $"Role[{id}]", "Role", name);
            role.Properties.Add(P("Name", name, "String", "Name"));
            role.Properties.Add(P("Description", description ?? "", "String", "Description"));
            role.Properties.Add(Fixed("Id", id.ToString()));
            bool admin = name == "Administrators";
            role.Permissions = SecurityNamespaces.ToDictionary(ns => ns.Key, ns => ns.Value.ToDictionary(p => p, p => admin ? "Allow" : "Deny"));
            var userFolder = Folder(role, "UserFolder", "Users");
            foreach (var userName in users ?? Enumerable.Empty<string>())
            {
                var user = Site.Users.FirstOrDefault(u => u.Name == userName);
                if (user != null) BuildUser(userFolder, "User", user);
            }
            return role;
        }

        private void BuildUser(Node folder, string itemType, StubUser user)
        {
            var u = N(folder, $"{itemType}[{user.Id}]", itemType, user.Name);
            u.Properties.Add(P("Name", user.Name, "String", "Name"));
            u.Properties.Add(Fixed("Id", user.Id.ToString()));
            u.Properties.Add(Fixed("UserType", user.Type));
        }

        #endregion

        #region Methods

        private static Property EnumP(string key, string displayName, params (string name, string value)[] values)
        {
            return new Property
            {
                Key = key, DisplayName = displayName, Value = "", ValueType = "Enum",
                ValueTypeInfos = values.Select(v => new ValueTypeInfo { Name = v.name, Value = v.value }).ToArray()
            };
        }

        private static Property Field(string key, string value = "") => P(key, value, "String", key);

        private static string V(Dictionary<string, string> values, string key) => values.TryGetValue(key, out var v) ? v : null;

        private static bool Flag(Dictionary<string, string> values, string key) => bool.TryParse(V(values, key), out var b) && b;

        private static ConfigurationItem PathResult(Node node) => new ConfigurationItem { Path = node.Path, Properties = new[] { P("Path", node.Path, "String", "Path") } };

        private static void RequireUniqueName(Node folder, string name, string what)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new InvalidOperationException($"The {what} needs a name");
            if (folder.Children.Any(c => string.Equals(c.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
                throw new InvalidOperationException($"A {what} named '{name}' already exists");
        }

        /// <summary>The item a selection names: its path, its id or its display name, among the candidates.</summary>
        private static Node Select(IEnumerable<Node> candidates, string selection)
        {
            if (string.IsNullOrEmpty(selection)) return null;
            return candidates.FirstOrDefault(c => string.Equals(c.Path, selection, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(c => string.Equals(new ConfigurationItemPath(c.Path).Id, selection, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(c => c.DisplayName == selection);
        }

        private Node RecordingServerOf(Node device)
        {
            var hw = index.TryGetValue(device.ParentPath ?? "", out var h) ? h : null;
            var hwFolder = hw?.ParentPath != null && index.TryGetValue(hw.ParentPath, out var f) ? f : null;
            return hwFolder?.ParentPath != null && index.TryGetValue(hwFolder.ParentPath, out var rs) ? rs : null;
        }

        private IEnumerable<Node> AllDevices() => index.Values.Where(n => DeviceTypes.Contains(n.ItemType)).Distinct();

        private static MethodDef M(string id, string displayName, params string[] itemTypes) => new MethodDef { Id = id, DisplayName = displayName, ItemTypes = itemTypes };

        /// <summary>Every method of the API.</summary>
        internal static readonly List<MethodDef> Methods = new List<MethodDef>();

        static ConfigurationTree()
        {
            // Roles
            var addRole = M("AddRole", "Add role", "RoleFolder");
            addRole.Optional.Add("Description");
            addRole.Stages.Add((t, v) => new[] { Field("Name"), Field("Description") });
            Methods.Add(addRole);

            var perms = M("ChangeOverallSecurityPermissions", "Change overall security permissions", "Role");
            perms.Stages.Add((t, v) => new[] { EnumP("SecurityNamespace", "Security namespace", SecurityNamespaces.Keys.Select(k => (k, k)).ToArray()) });
            perms.Stages.Add((t, v) =>
            {
                var ns = V(v, "SecurityNamespace");
                if (ns == null || !t.Permissions.TryGetValue(ns, out var current))
                    throw new InvalidOperationException($"Unknown security namespace '{ns}'");
                return current.Select(p => { var f = EnumP(p.Key, p.Key, ("Allow", "Allow"), ("Deny", "Deny")); f.Value = p.Value; return f; }).ToList();
            });
            Methods.Add(perms);

            // Storages
            var addStorage = M("AddStorage", "Add storage", "StorageFolder");
            addStorage.Optional.UnionWith(new[] { "Description" });
            addStorage.Stages.Add((t, v) => new[] { Field("Name"), Field("Description"), Field("DiskPath"), Field("RetainMinutes"), Field("MaxSize"), Field("Signing", "False") });
            Methods.Add(addStorage);

            Methods.Add(M("GetDevicesUsingStorage", "Devices using storage", "Storage"));

            var changeStorage = M("ChangeDeviceRecordingStorage", "Change recording storage", DeviceTypes);
            changeStorage.Stages.Add((t, v) => new[] { Field("ItemSelection"), Field("moveData", "True") });
            Methods.Add(changeStorage);

            // Time profiles
            var addTp = M("AddTimeProfile", "Add time profile", "TimeProfileFolder");
            addTp.Optional.UnionWith(new[] { "Description", "TimeProfileType" });
            addTp.Stages.Add((t, v) => new[] { Field("Name"), Field("Description"), Field("TimeProfileType") });
            Methods.Add(addTp);

            var removeTp = M("RemoveTimeProfile", "Remove time profile", "TimeProfileFolder");
            removeTp.Stages.Add((t, v) => new[] { Field("ItemSelection") });
            Methods.Add(removeTp);

            var appointmentKeys = new[] { "Subject", "RecurrenceOccurrenceStartTime", "RecurrenceOccurrenceDuration", "RecurrencePatternFrequency",
                "RecurrencePatternInterval", "RecurrencePatternDaysOfWeek", "RecurrencePatternDayOfMonth", "RecurrencePatternMonthOfYear",
                "RecurrencePatternOccurrenceOfDayInMonth", "RecurrencePatternType", "RecurrenceRangeStartDate", "RecurrenceRangeEndDate",
                "RecurrenceRangeLimit", "RecurrenceRangeMaxOccurrences" };
            var addAppointment = M("AddRecurringAppointment", "Add recurring appointment", "TimeProfile");
            addAppointment.Optional.UnionWith(appointmentKeys.Skip(1));
            addAppointment.Stages.Add((t, v) => appointmentKeys.Select(k => Field(k)).ToList());
            Methods.Add(addAppointment);

            // Rules: name and start type, then the interval, its details, start actions and their
            // parameters, stop type, stop actions and their parameters.
            var addRule = M("AddRule", "Add rule", "RuleFolder");
            var ruleTypes = new[] { ("Event rule type", "Event"), ("Interval rule type", "TimeInterval") };
            addRule.Optional.UnionWith(new[] { "Description" });
            addRule.Stages.Add((t, v) => new[] { Field("Name"), Field("Description"), EnumP("StartRuleType", "Start rule type", ruleTypes) });
            addRule.Stages.Add((t, v) => new[] { Field("Always", "False"), Field("WithinTimeProfile", "False"), Field("OutsideTimeProfile", "False"), Field("TimeOfDayBetween", "False"), Field("DaysOfWeek", "False") });
            addRule.Stages.Add((t, v) =>
            {
                var fields = new List<Property>();
                if (Flag(v, "Always")) return fields;
                if (Flag(v, "WithinTimeProfile")) fields.Add(Field("WithinTimeProfile.TimeProfile"));
                if (Flag(v, "OutsideTimeProfile")) fields.Add(Field("OutsideTimeProfile.TimeProfile"));
                if (Flag(v, "TimeOfDayBetween")) { fields.Add(Field("TimeOfDayBetween.StartTime")); fields.Add(Field("TimeOfDayBetween.EndTime")); }
                if (Flag(v, "DaysOfWeek")) fields.Add(Field("DaysOfWeek.Days"));
                return fields;
            });
            addRule.SkipWhenEmpty.Add(2);
            addRule.Stages.Add((t, v) => new[] { Field("StartActions") });
            addRule.Stages.Add((t, v) => ActionParameters("Start", V(v, "StartActions")));
            addRule.Stages.Add((t, v) => new[] { EnumP("StopRuleType", "Stop rule type", ruleTypes) });
            addRule.Stages.Add((t, v) => new[] { Field("StopActions") });
            addRule.Stages.Add((t, v) => ActionParameters("Stop", V(v, "StopActions")));
            Methods.Add(addRule);

            // Streams of a camera
            Methods.Add(M("AddStream", "Add stream", "Stream"));
            var removeStream = M("RemoveStream", "Remove stream", "Stream");
            removeStream.Stages.Add((t, v) => new[] { Field("ItemSelection") });
            Methods.Add(removeStream);

            Methods.Add(M("ReadPasswordHardware", "Read password", "Hardware"));
        }

        private static List<Property> ActionParameters(string side, string actions)
        {
            var fields = new List<Property>();
            foreach (var action in (actions ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()))
            {
                if (!RuleActions.TryGetValue(action, out var parameters))
                    throw new InvalidOperationException($"Unknown action '{action}'");
                fields.AddRange(parameters.Select(p => Field($"{side}.{action}.{p}")));
            }
            return fields;
        }

        /// <summary>The runs that change this tree (bound per tree, since they need its index and site).</summary>
        private ConfigurationItem Run(string methodId, Node t, Dictionary<string, string> v)
        {
            switch (methodId)
            {
                case "ChangeOverallSecurityPermissions":
                {
                    var current = t.Permissions[V(v, "SecurityNamespace")];
                    foreach (var key in current.Keys.ToList())
                        if (v.TryGetValue(key, out var value) && (value == "Allow" || value == "Deny")) current[key] = value;
                    return null;
                }
                case "AddRole":
                {
                    RequireUniqueName(t, V(v, "Name"), "role");
                    var id = Guid.NewGuid();
                    var role = BuildRole(t, id, V(v, "Name"), V(v, "Description"), null);
                    Site.Roles.Add(new StubRole { Id = id, Name = V(v, "Name"), Description = V(v, "Description") });
                    return PathResult(role);
                }
                case "AddStorage":
                {
                    RequireUniqueName(t, V(v, "Name"), "storage");
                    foreach (var key in new[] { "RetainMinutes", "MaxSize" })
                        if (!int.TryParse(V(v, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) || n <= 0)
                            throw new InvalidOperationException($"{key} must be a positive whole number, not '{V(v, key)}'");
                    if (!bool.TryParse(V(v, "Signing"), out var signing))
                        throw new InvalidOperationException($"Signing must be True or False, not '{V(v, "Signing")}'");
                    return PathResult(AddStorageNode(t, V(v, "Name"), V(v, "Description"), V(v, "DiskPath"), V(v, "RetainMinutes"), V(v, "MaxSize"), signing.ToString()));
                }
                case "GetDevicesUsingStorage":
                    return new ConfigurationItem { Children = AllDevices().Where(d => string.Equals(d["RecordingStorage"], t.Path, StringComparison.OrdinalIgnoreCase)).Select(d => d.ToItem()).ToArray() };
                case "ChangeDeviceRecordingStorage":
                {
                    var rs = RecordingServerOf(t) ?? throw new InvalidOperationException("The device has no recording server");
                    var storages = index[rs.Path + "/StorageFolder"].Children;
                    var storage = Select(storages, V(v, "ItemSelection")) ?? throw new InvalidOperationException($"No storage '{V(v, "ItemSelection")}' on {rs.DisplayName}");
                    t.Properties.First(p => p.Key == "RecordingStorage").Value = storage.Path;
                    return PathResult(t);
                }
                case "AddTimeProfile":
                {
                    RequireUniqueName(t, V(v, "Name"), "time profile");
                    var tp = N(t, $"TimeProfile[{Guid.NewGuid()}]", "TimeProfile", V(v, "Name"));
                    tp.Properties.Add(P("Name", V(v, "Name"), "String", "Name"));
                    tp.Properties.Add(P("Description", V(v, "Description") ?? "", "String", "Description"));
                    tp.Properties.Add(Fixed("TimeProfileType", V(v, "TimeProfileType") ?? ""));
                    tp.Properties.Add(Fixed("Id", new ConfigurationItemPath(tp.Path).Id));
                    return PathResult(tp);
                }
                case "RemoveTimeProfile":
                {
                    var tp = Select(t.Children, V(v, "ItemSelection")) ?? throw new InvalidOperationException($"No time profile '{V(v, "ItemSelection")}'");
                    Remove(t, tp);
                    return null;
                }
                case "AddRecurringAppointment":
                {
                    var a = N(t, $"{t.Path}/Appointment[{Guid.NewGuid()}]", "Appointment", V(v, "Subject"));
                    foreach (var kv in v) a.Properties.Add(P(kv.Key, kv.Value, "String", kv.Key));
                    return PathResult(a);
                }
                case "AddRule":
                {
                    RequireUniqueName(t, V(v, "Name"), "rule");
                    foreach (var key in new[] { "WithinTimeProfile.TimeProfile", "OutsideTimeProfile.TimeProfile" })
                        if (v.ContainsKey(key) && Select(index["/TimeProfileFolder"].Children, V(v, key)) == null)
                            throw new InvalidOperationException($"No time profile '{V(v, key)}'");
                    foreach (var key in v.Keys.Where(k => k.EndsWith(".DeviceIds")))
                        foreach (var device in V(v, key).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                            if (!index.ContainsKey(device)) throw new InvalidOperationException($"No device '{device}'");
                    var rule = N(t, $"Rule[{Guid.NewGuid()}]", "Rule", V(v, "Name"));
                    foreach (var kv in v) rule.Properties.Add(P(kv.Key, kv.Value, "String", kv.Key));
                    return PathResult(rule);
                }
                case "AddStream":
                {
                    var settings = index[$"DeviceDriverSettings[{new ConfigurationItemPath(t.Path).Id}]"];
                    var free = settings.Embedded.Where(e => e.ItemType == "Stream").Select(e => e.DisplayName)
                        .FirstOrDefault(n => t.Embedded.All(u => u.DisplayName != n))
                        ?? throw new InvalidOperationException("Every stream of the camera is already in use");
                    AddStreamUsage(t, free, false, false);
                    return PathResult(t);
                }
                case "RemoveStream":
                {
                    var usage = t.Embedded.FirstOrDefault(u => u["Name"] == V(v, "ItemSelection")) ?? throw new InvalidOperationException($"No stream '{V(v, "ItemSelection")}'");
                    if (t.Embedded.Count == 1) throw new InvalidOperationException("The last stream cannot be removed");
                    t.Embedded.Remove(usage);
                    foreach (var key in new[] { "LiveDefault", "Record" })
                        if (usage[key] == "True") t.Embedded[0][key] = "True";
                    return null;
                }
                case "ReadPasswordHardware":
                {
                    var hw = Site.FindHardware(Guid.Parse(new ConfigurationItemPath(t.Path).Id));
                    return new ConfigurationItem { Properties = new[] { P("Password", hw?.Password ?? "", "String", "Password") } };
                }
            }
            throw new InvalidOperationException($"Method {methodId} cannot be run");
        }

        #endregion
    }
}
