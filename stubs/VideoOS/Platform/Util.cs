// Stand-in for the host SDK's namespaces VideoOS.Platform.Login (the logins of this client),
// VideoOS.Platform.Util (role membership), VideoOS.Platform.Util.Security, VideoOS.Platform.UI (the item
// picker dialog) and VideoOS.Platform.SDK.Proxy.RecorderServices (the recording server's command
// service, which sends driver commands to the device at its address from the site file).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace VideoOS.Platform.Login
{
    /// <summary>One login: the user and the token the management server handed out.</summary>
    public class LoginSettings
    {
        public Guid Guid { get; set; }
        public string UserName { get; set; }
        /// <summary>The user's identity as the server knows it (here the user's id).</summary>
        public string UserIdentity { get; set; }
        public string Token { get; set; }
        public Uri Uri { get; set; }
        public NetworkCredential NetworkCredential { get; set; }
    }

    /// <summary>The logins of this client: the user named by STUB_USER (else the site's first user) on the management server.</summary>
    public static class LoginSettingsCache
    {
        private static List<LoginSettings> _logins;

        public static List<LoginSettings> LoginSettings
        {
            get
            {
                if (_logins != null) return _logins;
                var site = StubSite.Current;
                var name = Environment.GetEnvironmentVariable("STUB_USER");
                var user = site.Users.FirstOrDefault(u => u.Name == name) ?? site.Users.FirstOrDefault();
                _logins = new List<LoginSettings>();
                if (user != null)
                    _logins.Add(new LoginSettings
                    {
                        Guid = site.ManagementServer.Id,
                        UserName = user.Name,
                        UserIdentity = user.Id.ToString(),
                        Token = "TOKEN#" + user.Id.ToString("N"),
                        Uri = new Uri(site.ManagementServer.Uri),
                        NetworkCredential = new NetworkCredential(user.Name, user.Password)
                    });
                return _logins;
            }
        }

        /// <summary>The login for a server, by host name ("host" or "host:port") or full address.</summary>
        public static LoginSettings GetLoginSettings(string serverAddress)
        {
            if (string.IsNullOrEmpty(serverAddress)) return null;
            var host = serverAddress.Contains("://") ? new Uri(serverAddress).Host : serverAddress.Split(':')[0];
            return LoginSettings.FirstOrDefault(l => string.Equals(l.Uri.Host, host, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The login for the site of an item (one site: the management server's login).</summary>
        public static LoginSettings GetLoginSettings(FQID fqid) => LoginSettings.FirstOrDefault();
    }
}

namespace VideoOS.Platform.Util
{
    /// <summary>Role membership of users, from the site's roles.</summary>
    public static class SecurityAccess
    {
        public static Guid AdministratorRoleId =>
            StubSite.Current.Roles.FirstOrDefault(r => r.Name == "Administrators")?.Id ?? new Guid("00000004-0000-0000-0000-00000000dd01");

        public static bool IsMember(ServerId serverId, string userIdentity, string roleId) =>
            Guid.TryParse(roleId, out var id) && IsMember(serverId, userIdentity, id);

        public static bool IsMember(ServerId serverId, string userIdentity, Guid roleId)
        {
            var site = StubSite.Current;
            var user = site.Users.FirstOrDefault(u => u.Id.ToString() == userIdentity || u.Name == userIdentity);
            var role = site.Roles.FirstOrDefault(r => r.Id == roleId);
            if (user == null || role == null) return false;
            return role.Users.Contains(user.Name) || user.Roles.Contains(role.Name) || (role.Id == AdministratorRoleId && user.IsAdministrator);
        }
    }
}

namespace VideoOS.Platform.Util.Security
{
    /// <summary>Stored credentials of users (here: those of the site file).</summary>
    public static class CredentialStore
    {
        public static NetworkCredential Get(string userName)
        {
            var u = StubSite.Current.Users.FirstOrDefault(x => x.Name == userName);
            return u == null ? null : new NetworkCredential(u.Name, u.Password);
        }
    }
}

namespace VideoOS.Platform.SDK.Proxy.RecorderServices
{
    /// <summary>The recording server's command service: driver commands ("CGI:GET:/path" or "GET:/path") to a device.</summary>
    public class RecorderCommandService : IDisposable
    {
        public string Url { get; set; }

        public string SendDriverCommand(string token, Guid deviceId, string command)
        {
            var site = StubSite.Current;
            var device = site.Cameras.Concat<StubDevice>(site.Microphones).Concat(site.Metadata).FirstOrDefault(d => d.Id == deviceId);
            var hw = site.FindHardware(device?.HardwareId ?? deviceId) ?? throw new ArgumentException("No device " + deviceId);
            if (string.IsNullOrEmpty(token)) throw new UnauthorizedAccessException("No token");
            var text = command.StartsWith("CGI:", StringComparison.Ordinal) ? command.Substring(4) : command;
            var colon = text.IndexOf(':');
            var verb = colon > 0 && !text.StartsWith("/") ? text.Substring(0, colon) : "GET";
            var path = colon > 0 && !text.StartsWith("/") ? text.Substring(colon + 1) : text;
            using (var wc = new WebClient())
            {
                wc.Credentials = new NetworkCredential(hw.UserName, hw.Password);
                var url = new Uri(new Uri(hw.Address), path);
                return verb == "POST" ? wc.UploadString(url, "") : wc.DownloadString(url);
            }
        }

        public void SendDriverCommandAsync(string token, Guid deviceId, string command) =>
            System.Threading.Tasks.Task.Run(() =>
            {
                try { SendDriverCommand(token, deviceId, command); }
                catch (Exception ex) { EnvironmentManager.Instance.ExceptionHandler("RecorderCommandService", ex); }
            });

        public void Dispose() { }
    }
}

namespace VideoOS.Platform.UI
{
    /// <summary>A dialog that lists the items (as a tree) and lets the user pick one of a kind.</summary>
    public class ItemPickerForm : Form
    {
        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly Button _ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Enabled = false };
        private readonly Button _cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public ItemPickerForm()
        {
            Size = new Size(360, 460);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(_cancel);
            buttons.Controls.Add(_ok);
            Controls.Add(_tree);
            Controls.Add(buttons);
            AcceptButton = _ok;
            CancelButton = _cancel;
            _tree.AfterSelect += (s, e) => _ok.Enabled = Pickable(e.Node?.Tag as Item);
            _tree.NodeMouseDoubleClick += (s, e) =>
            {
                if (AutoAccept && Pickable(e.Node?.Tag as Item)) { SelectedItem = (Item)e.Node.Tag; DialogResult = DialogResult.OK; }
            };
            _ok.Click += (s, e) => SelectedItem = _tree.SelectedNode?.Tag as Item;
        }

        /// <summary>The kind of item that can be picked; Guid.Empty allows any.</summary>
        public Guid KindFilter { get; set; }
        /// <summary>A double-click on a pickable item picks it and closes the dialog.</summary>
        public bool AutoAccept { get; set; }
        public Item SelectedItem { get; set; }

        private bool Pickable(Item item) => item != null && item.FQID.FolderType == FolderType.No && (KindFilter == Guid.Empty || item.FQID.Kind == KindFilter);

        /// <summary>Fills the tree with the items and those of their children that lead to a pickable item.</summary>
        public void Init(List<Item> items)
        {
            _tree.Nodes.Clear();
            foreach (var i in items) { var n = Node(i); if (n != null) _tree.Nodes.Add(n); }
            _tree.ExpandAll();
        }

        private TreeNode Node(Item item)
        {
            var node = new TreeNode(item.Name) { Tag = item };
            foreach (var c in item.GetChildren()) { var n = Node(c); if (n != null) node.Nodes.Add(n); }
            return Pickable(item) || node.Nodes.Count > 0 ? node : null;
        }
    }
}
