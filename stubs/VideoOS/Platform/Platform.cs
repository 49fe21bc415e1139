// Stand-in for the host SDK's core namespace VideoOS.Platform: identities (FQID, ServerId, Kind), items,
// the item configuration and options store (Configuration), the environment (EnvironmentManager) with its
// message bus, and the plug-in definition base class. The item tree is built from the site file (StubSite).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    /// <summary>Kinds of items, as Guid constants.</summary>
    public static class Kind
    {
        public static readonly Guid Server = new Guid("00000001-0000-0000-0000-00000000aa01");
        public static readonly Guid Hardware = new Guid("00000001-0000-0000-0000-00000000aa02");
        public static readonly Guid Camera = new Guid("00000001-0000-0000-0000-00000000aa03");
        public static readonly Guid Microphone = new Guid("00000001-0000-0000-0000-00000000aa04");
        public static readonly Guid Speaker = new Guid("00000001-0000-0000-0000-00000000aa05");
        public static readonly Guid Metadata = new Guid("00000001-0000-0000-0000-00000000aa06");
        public static readonly Guid Output = new Guid("00000001-0000-0000-0000-00000000aa07");
        public static readonly Guid Role = new Guid("00000001-0000-0000-0000-00000000aa08");
        public static readonly Guid User = new Guid("00000001-0000-0000-0000-00000000aa09");
        public static readonly Guid Window = new Guid("00000001-0000-0000-0000-00000000aa0a");
        public static readonly Guid View = new Guid("00000001-0000-0000-0000-00000000aa0b");
        public static readonly Guid Folder = new Guid("00000001-0000-0000-0000-00000000aa0c");
    }

    public enum FolderType { No, SystemDefined, UserDefined }
    public enum ItemHierarchy { SystemDefined, UserDefined, Both }
    public enum EnvironmentType { SmartClient, Administrator, Service, Standalone }
    public enum WorkSpaceState { Normal, Setup }
    public enum AdminPlacementHint { Default, Top, Bottom }

    /// <summary>The address of a server.</summary>
    [Serializable]
    public class ServerId
    {
        public ServerId() { }
        public ServerId(string serverType, string hostname, int port, Guid id)
        {
            ServerType = serverType; ServerHostname = hostname; Serverport = port; Id = id;
        }
        public string ServerType { get; set; }
        public string ServerScheme { get; set; } = "http";
        public string ServerHostname { get; set; }
        public int Serverport { get; set; }
        public Guid Id { get; set; }
        public Uri Uri => string.IsNullOrEmpty(ServerHostname) ? null : new Uri("http://" + ServerHostname + ":" + Serverport + "/");
        public override bool Equals(object obj) => obj is ServerId o && o.Id == Id && o.ServerHostname == ServerHostname && o.Serverport == Serverport;
        public override int GetHashCode() => Id.GetHashCode();
        public override string ToString() => ServerType + ":" + ServerHostname + ":" + Serverport + ":" + Id;
    }

    /// <summary>Fully qualified id of an item: server, parent, object and kind.</summary>
    [Serializable]
    public class FQID
    {
        public FQID() { ServerId = new ServerId(); }
        public FQID(ServerId serverId, Guid parentId, Guid objectId, FolderType folderType, Guid kind)
        {
            ServerId = serverId; ParentId = parentId; ObjectId = objectId; FolderType = folderType; Kind = kind;
        }
        public FQID(ServerId serverId, Guid objectId, Guid kind) : this(serverId, Guid.Empty, objectId, FolderType.No, kind) { }

        /// <summary>Reads the XML written by <see cref="ToXmlNode"/> or <see cref="ToString"/>.</summary>
        public FQID(string xml) : this(LoadXml(xml)) { }
        public FQID(XmlNode node) : this()
        {
            string V(string n) => node[n]?.InnerText ?? node.Attributes?[n]?.Value;
            ServerId = new ServerId(V("ServerType"), V("ServerHostname"), int.TryParse(V("ServerPort"), out var p) ? p : 0,
                Guid.TryParse(V("ServerId"), out var sid) ? sid : Guid.Empty);
            ParentId = Guid.TryParse(V("ParentId"), out var pid) ? pid : Guid.Empty;
            ObjectId = Guid.TryParse(V("ObjectId"), out var oid) ? oid : Guid.Empty;
            ObjectIdString = string.IsNullOrEmpty(V("ObjectIdString")) ? null : V("ObjectIdString");
            Kind = Guid.TryParse(V("Kind"), out var k) ? k : Guid.Empty;
            FolderType = Enum.TryParse(V("FolderType"), out FolderType ft) ? ft : FolderType.No;
        }
        private static XmlNode LoadXml(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        public ServerId ServerId { get; set; }
        public Guid ParentId { get; set; }
        public Guid ObjectId { get; set; }
        public string ObjectIdString { get; set; }
        public FolderType FolderType { get; set; }
        public Guid Kind { get; set; }

        public XmlNode ToXmlNode()
        {
            var doc = new XmlDocument();
            doc.LoadXml(ToString());
            return doc.DocumentElement;
        }

        public override string ToString()
        {
            string E(string n, object v) => "<" + n + ">" + System.Security.SecurityElement.Escape(v?.ToString() ?? "") + "</" + n + ">";
            return "<FQID>" + E("ServerType", ServerId?.ServerType) + E("ServerHostname", ServerId?.ServerHostname) +
                   E("ServerPort", ServerId?.Serverport) + E("ServerId", ServerId?.Id) + E("ParentId", ParentId) +
                   E("ObjectId", ObjectId) + E("ObjectIdString", ObjectIdString) + E("FolderType", FolderType) + E("Kind", Kind) + "</FQID>";
        }

        /// <summary>True when both ids and the kind match (the server is not compared).</summary>
        public bool EqualGuids(FQID other) => other != null && other.ObjectId == ObjectId && other.Kind == Kind && other.ObjectIdString == ObjectIdString;
        public override bool Equals(object obj) => obj is FQID f && EqualGuids(f) && Equals(f.ServerId?.Id, ServerId?.Id);
        public override int GetHashCode() => ObjectId.GetHashCode() ^ Kind.GetHashCode();
    }

    /// <summary>An item of the configuration: a server, a device, a folder, a view item, a window.</summary>
    public class Item
    {
        private readonly List<Item> _children = new List<Item>();
        private readonly List<Item> _related = new List<Item>();

        public Item() { FQID = new FQID(); }
        public Item(FQID fqid, string name) { FQID = fqid; Name = name; }

        public FQID FQID { get; set; }
        public string Name { get; set; }
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
        public bool Enabled { get; set; } = true;
        public Item Parent { get; internal set; }

        public virtual List<Item> GetChildren() => new List<Item>(_children);
        public virtual List<Item> GetRelated() => new List<Item>(_related);

        public void AddChild(Item child) { child.Parent = this; _children.Add(child); }
        public void AddRelated(Item related) { if (!_related.Contains(related)) _related.Add(related); }
        public override string ToString() => Name;
    }

    /// <summary>The view in a window: its layout (one rectangle per pane) and its view items as children.</summary>
    public class ViewAndLayoutItem : Item
    {
        public static readonly Guid EmptyBuiltinId = new Guid("00000005-0000-0000-0000-00000000ee01");
        public static readonly Guid CameraBuiltinId = new Guid("00000005-0000-0000-0000-00000000ee02");
        public static readonly Guid CarrouselBuiltinId = new Guid("00000005-0000-0000-0000-00000000ee03");
        public static readonly Guid HTMLBuiltinId = new Guid("00000005-0000-0000-0000-00000000ee04");
        public static readonly Guid MapBuiltinId = new Guid("00000005-0000-0000-0000-00000000ee05");
        public static readonly Guid HotspotBuiltinId = new Guid("00000005-0000-0000-0000-00000000ee06");
        public static readonly Guid MatrixBuiltinId = new Guid("00000005-0000-0000-0000-00000000ee07");
        public static readonly Guid SystemMonitorBuiltinId = new Guid("00000005-0000-0000-0000-00000000ee08");

        private readonly List<Guid> _viewItemIds = new List<Guid>();

        public ViewAndLayoutItem(FQID fqid, string name, Rectangle[] layout) : base(fqid, name) { Layout = layout; }

        /// <summary>The panes of the view, in a 1000 x 1000 space.</summary>
        public Rectangle[] Layout { get; }

        /// <summary>The kind (view item plug-in id or built-in id) of the view item at an index.</summary>
        public Guid ViewItemId(int index) => index >= 0 && index < _viewItemIds.Count ? _viewItemIds[index] : Guid.Empty;

        /// <summary>Puts a view item in the next pane (done by the host when it builds a view).</summary>
        public Item AddViewItem(Guid viewItemId, Dictionary<string, string> properties)
        {
            var index = _viewItemIds.Count;
            _viewItemIds.Add(viewItemId);
            var item = new Item(new FQID(FQID.ServerId, FQID.ObjectId, Guid.NewGuid(), FolderType.No, Kind.View) { ObjectIdString = index.ToString() }, "View item " + index)
            {
                Properties = properties ?? new Dictionary<string, string>()
            };
            item.Properties["Index"] = index.ToString();
            AddChild(item);
            return item;
        }
    }

    /// <summary>An error of the SDK.</summary>
    public class MIPException : Exception
    {
        public MIPException(string message) : base(message) { }
        public MIPException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>The server could not be reached.</summary>
    public class CommunicationMIPException : MIPException
    {
        public CommunicationMIPException(string message) : base(message) { }
        public CommunicationMIPException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>The user has no right to do what was asked.</summary>
    public class NotAuthorizedMIPException : MIPException
    {
        public NotAuthorizedMIPException(string message) : base(message) { }
    }

    /// <summary>Licence information of the installation.</summary>
    public class SystemLicense
    {
        public int ProductCode { get; set; }
    }

    /// <summary>A security action a plug-in asks the administrator to grant.</summary>
    public class SecurityAction
    {
        public SecurityAction(string action, string name) { Action = action; Name = name; }
        public string Action { get; }
        public string Name { get; }
    }

    /// <summary>The item tree and the options store.</summary>
    public class Configuration
    {
        private static Configuration _instance;
        private readonly object _lock = new object();
        private List<Item> _top;
        private readonly Dictionary<string, XmlNode> _itemConfigurations = new Dictionary<string, XmlNode>();

        public static Configuration Instance => _instance ?? (_instance = new Configuration());

        /// <summary>Forgets the built tree so that it is rebuilt from <see cref="StubSite.Current"/>.</summary>
        public void Reload() { lock (_lock) _top = null; }

        private List<Item> Top
        {
            get { lock (_lock) return _top ?? (_top = SiteItems.Build(StubSite.Current)); }
        }

        public FQID ServerFQID => Top.First(i => i.FQID.Kind == Kind.Server).FQID;

        public List<Item> GetItems() => Top.Where(i => i.FQID.Kind != Kind.Role).ToList();
        /// <summary>
        /// The hierarchy argument is ignored in this stub, so every call returns the same list as
        /// GetItems(); the host SDK returns the system-defined tree, the user-defined tree or both,
        /// as asked.
        /// </summary>
        public List<Item> GetItems(ItemHierarchy hierarchy) => GetItems();

        /// <summary>Top level items of a kind: the server, the roles folder, or all devices of the kind.</summary>
        public List<Item> GetItemsByKind(Guid kind)
        {
            var top = Top.Where(i => i.FQID.Kind == kind).ToList();
            return top.Count > 0 ? top : All().Where(i => i.FQID.Kind == kind && i.FQID.FolderType == FolderType.No).ToList();
        }

        /// <summary>
        /// The hierarchy argument is ignored here as well, so every call is the same as
        /// GetItemsByKind(kind).
        /// </summary>
        public List<Item> GetItemsByKind(Guid kind, ItemHierarchy hierarchy) => GetItemsByKind(kind);

        public Item GetItem(FQID fqid) => fqid == null ? null : GetItem(fqid.ObjectId, fqid.Kind);
        public Item GetItem(Guid id, Guid kind) => All().FirstOrDefault(i => i.FQID.ObjectId == id && i.FQID.Kind == kind);

        private IEnumerable<Item> All() => Top.SelectMany(Flatten);
        private static IEnumerable<Item> Flatten(Item item) => new[] { item }.Concat(item.GetChildren().SelectMany(Flatten));

        #region options and item configuration store

        /// <summary>Folder of the stored options: STUB_STORE, else ~/.stubvms.</summary>
        public static string StoreFolder
        {
            get
            {
                var d = Environment.GetEnvironmentVariable("STUB_STORE");
                if (string.IsNullOrEmpty(d))
                    d = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".stubvms");
                Directory.CreateDirectory(d);
                return d;
            }
        }

        /// <summary>
        /// Options are kept in local XML files in StoreFolder, one file per id; a private file is
        /// named after the operating system user. The host SDK stores options in the management
        /// server's configuration instead.
        /// </summary>
        private static string OptionsFile(Guid id, bool userPrivate) =>
            Path.Combine(StoreFolder, (userPrivate ? "user-" + Environment.UserName + "-" : "server-") + id + ".xml");

        /// <summary>The options stored under an id, or null.</summary>
        public XmlNode GetOptionsConfiguration(Guid id, bool userPrivate)
        {
            var f = OptionsFile(id, userPrivate);
            if (!File.Exists(f)) return null;
            var doc = new XmlDocument();
            doc.Load(f);
            return doc.DocumentElement;
        }

        public void SaveOptionsConfiguration(Guid id, bool userPrivate, XmlNode node)
        {
            var doc = new XmlDocument();
            if (node is XmlDocument whole) node = whole.DocumentElement; // a whole document is stored as its root element
            if (node != null) doc.AppendChild(doc.ImportNode(node, true));
            else doc.AppendChild(doc.CreateElement("empty"));
            doc.Save(OptionsFile(id, userPrivate));
        }

        #endregion
    }

    /// <summary>Builds the item tree from the site description.</summary>
    internal static class SiteItems
    {
        internal static List<Item> Build(StubSite site)
        {
            var ms = site.ManagementServer;
            var msId = new ServerId("Management", ms.HostName, ms.Port, ms.Id);
            var server = new Item(new FQID(msId, Guid.Empty, ms.Id, FolderType.SystemDefined, Kind.Server), ms.Name);
            server.Properties["ProductName"] = site.ProductName;
            server.Properties["ProductVersion"] = site.ProductVersion;
            server.Properties["Address"] = ms.Uri;

            var devices = new Dictionary<Guid, Item>();
            foreach (var rs in site.RecordingServers)
            {
                var rsId = new ServerId("Recording", rs.HostName, rs.Port, rs.Id);
                var rsItem = new Item(new FQID(rsId, ms.Id, rs.Id, FolderType.SystemDefined, Kind.Server), rs.Name);
                rsItem.Properties["Address"] = rs.Uri;
                server.AddChild(rsItem);
                foreach (var hw in site.Hardware.Where(h => h.RecordingServerId == rs.Id))
                {
                    var hwItem = new Item(new FQID(rsId, rs.Id, hw.Id, FolderType.SystemDefined, Kind.Hardware), hw.Name) { Enabled = hw.Enabled };
                    hwItem.Properties["Address"] = hw.Address;
                    hwItem.Properties["Model"] = hw.Model;
                    hwItem.Properties["Brand"] = hw.Brand;
                    rsItem.AddChild(hwItem);
                    void Add(StubDevice d, Guid kind)
                    {
                        var it = new Item(new FQID(rsId, hw.Id, d.Id, FolderType.No, kind), d.Name) { Enabled = d.Enabled };
                        it.Properties["Channel"] = d.Channel.ToString();
                        it.Properties["HardwareId"] = hw.Id.ToString();
                        it.Properties["Model"] = hw.Model;
                        if (d is StubCamera c)
                        {
                            it.Properties["Lens"] = c.Lens;
                            it.Properties["PTZ"] = c.Ptz ? "Yes" : "No";
                        }
                        hwItem.AddChild(it);
                        devices[d.Id] = it;
                    }
                    foreach (var c in site.CamerasOf(hw.Id)) Add(c, Kind.Camera);
                    foreach (var m in site.MicrophonesOf(hw.Id)) Add(m, Kind.Microphone);
                    foreach (var m in site.MetadataOf(hw.Id)) Add(m, Kind.Metadata);
                }
            }
            // Cameras and the devices of the same hardware or named as related are related both ways.
            foreach (var md in site.Metadata)
                foreach (var camId in md.RelatedCameraIds)
                    if (devices.TryGetValue(md.Id, out var mi) && devices.TryGetValue(camId, out var ci)) { ci.AddRelated(mi); mi.AddRelated(ci); }
            foreach (var mic in site.Microphones)
                foreach (var cam in site.CamerasOf(mic.HardwareId))
                    if (devices.TryGetValue(mic.Id, out var mi) && devices.TryGetValue(cam.Id, out var ci)) { ci.AddRelated(mi); mi.AddRelated(ci); }

            var roles = new Item(new FQID(msId, ms.Id, Guid.Empty, FolderType.SystemDefined, Kind.Role), "Roles");
            foreach (var r in site.Roles)
            {
                var ri = new Item(new FQID(msId, Guid.Empty, r.Id, FolderType.SystemDefined, Kind.Role), r.Name);
                ri.Properties["Description"] = r.Description ?? "";
                foreach (var u in site.Users.Where(u => r.Users.Contains(u.Name) || u.Roles.Contains(r.Name)))
                    ri.AddChild(new Item(new FQID(msId, r.Id, u.Id, FolderType.No, Kind.User), u.Name));
                roles.AddChild(ri);
            }
            return new List<Item> { server, roles };
        }
    }
}
