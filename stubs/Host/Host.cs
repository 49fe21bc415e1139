// Stand-in for the host applications of the video management system (the Smart Client and the
// Administrator): loads the product assembly by path, creates each PluginDefinition in it, sets the
// environment, loads the site, starts the camera stand-ins, calls Init and shows in one window what the
// definitions hand back: view items (with their toolbar buttons), options pages, settings panels, admin
// nodes, search agents. Close on exit. Options: --env SmartClient|Administrator, --site <site.json>,
// --product <dll>, --theme Dark|Light, --open "<view item>" --item "<camera/microphone>", --admin "<node>",
// --options "<page>", --updates <folder>, --screenshot <file.png> --after <seconds>, --control "<type>" (with --open: show the view item's hosted Windows Forms control).
// --joystick "<name>" [--joystick-x|-y|-z <0..65535>]: a joystick stand-in attached with that deflection.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

namespace Stubs.Host
{
    public class HostForm : Form
    {
        private readonly Dictionary<string, string> _args;
        private readonly List<Action> _closers = new List<Action>();
        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly ComboBox _devices = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly FlowLayoutPanel _toolbar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
        private readonly Panel _content = new Panel { Dock = DockStyle.Fill };
        private readonly CheckBox _playback = new CheckBox { Text = "Playback", AutoSize = true };
        private readonly TextBox _time = new TextBox { Width = 150 };
        private readonly Label _status = new Label { Dock = DockStyle.Bottom, Height = 40 };
        private Action _leave = () => { };

        [STAThread]
        public static void Main(string[] argv)
        {
            var args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 0; i + 1 < argv.Length; i += 2) args[argv[i].TrimStart('-')] = argv[i + 1];
            Application.EnableVisualStyles();
            Application.Run(new HostForm(args));
        }

        private string Arg(string key, string fallback = null) => _args.TryGetValue(key, out var v) ? v : fallback;

        public HostForm(Dictionary<string, string> args)
        {
            _args = args;
            Text = "Stand-in host"; Size = new Size(1280, 800); StartPosition = FormStartPosition.Manual; Location = Point.Empty;
            // Site, environment, camera stand-ins, then the definitions.
            if (Arg("site") != null) { StubSite.Current = StubSite.Load(Arg("site")); Configuration.Instance.Reload(); }
            EnvironmentManager.Instance.EnvironmentType = (EnvironmentType)Enum.Parse(typeof(EnvironmentType), Arg("env", "SmartClient"), true);
            Try("Camera stand-ins", () => Stubs.Camera.CameraServer.StartAll(StubSite.Current));
            // A joystick stand-in, deflected as given: --joystick "<name>" [--joystick-x/-y/-z 0..65535, centre 32767].
            if (Arg("joystick") != null)
                SharpDX.DirectInput.StubJoystickDevice.Attach(Arg("joystick")).State = new SharpDX.DirectInput.JoystickState
                    { X = int.Parse(Arg("joystick-x", "32767")), Y = int.Parse(Arg("joystick-y", "32767")), Z = int.Parse(Arg("joystick-z", "32767")) };
            // --updates <folder>: the release files (ver.txt, relnote.txt) served by the update stand-in, for the update check.
            if (Arg("updates") != null) Try("Update server", () => Environment.SetEnvironmentVariable("TELVONEX_UPDATE_URL", Stubs.Updates.UpdateServer.Start(Arg("updates"))));
            // The client's message bar: the last notice shown in the status line.
            EnvironmentManager.Instance.RegisterReceiver((m, d, s) => { if (m.Data is SmartClientMessageData n) { Action a = () => Status(n.Message == null ? "" : "Notice (" + n.MessageType + "): " + n.Message + (n.ButtonText == null ? "" : " [" + n.ButtonText + "]")); if (InvokeRequired) BeginInvoke(a); else a(); } return null; }, new MessageIdFilter(MessageId.SmartClient.SmartClientMessageCommand));
            ClientControl.Instance.SetTheme((ThemeType)Enum.Parse(typeof(ThemeType), Arg("theme", "Dark"), true));
            ClientControl.Instance.ShownWorkSpace = WorkSpace(false);
            // WorkSpaceState stays Normal for the whole run. The real client switches to Setup
            // when the user enters setup mode, which this host never does, so toolbar buttons
            // placed only for the Setup state never appear here.
            ClientControl.Instance.WorkSpaceState = WorkSpaceState.Normal;
            Text += " - " + EnvironmentManager.Instance.EnvironmentProduct;

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
            _time.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            top.Controls.AddRange(new Control[] { _playback, new Label { Text = "Time:", AutoSize = true, Padding = new Padding(0, 5, 0, 0) }, _time });
            _playback.CheckedChanged += (s, e) => { ClientControl.Instance.ShownWorkSpace = WorkSpace(_playback.Checked); SetTime(); Reopen(); };
            _time.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) SetTime(); };
            var left = new Panel { Dock = DockStyle.Left, Width = 300 };
            left.Controls.Add(_tree); left.Controls.Add(_devices);
            var right = new Panel { Dock = DockStyle.Fill };
            right.Controls.Add(_content); right.Controls.Add(_toolbar);
            Controls.Add(right); Controls.Add(new Splitter { Dock = DockStyle.Left }); Controls.Add(left); Controls.Add(top); Controls.Add(_status);
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);

            foreach (var id in StubSite.Current.Cameras.Select(c => Configuration.Instance.GetItem(c.Id, Kind.Camera))
                         .Concat(StubSite.Current.Microphones.Select(m => Configuration.Instance.GetItem(m.Id, Kind.Microphone))).Where(i => i != null))
                _devices.Items.Add(id);
            if (_devices.Items.Count > 0) _devices.SelectedIndex = 0;
            _devices.SelectedIndexChanged += (s, e) => Reopen();

            LoadDefinitions(Arg("product", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Telvonex.Product.dll")));
            _tree.AfterSelect += (s, e) => ShowNode(e.Node);
            FormClosed += (s, e) => CloseAll();
            Shown += (s, e) => StartScript();
        }

        private static Item WorkSpace(bool playback) => new Item(new FQID(EnvironmentManager.Instance.MasterSite.ServerId,
            playback ? ClientControl.PlaybackBuildInWorkSpaceId : ClientControl.LiveBuildInWorkSpaceId, Kind.View), playback ? "Playback" : "Live");

        private void SetTime()
        {
            if (!DateTime.TryParse(_time.Text, out var t)) { Status("Bad time: " + _time.Text); return; }
            EnvironmentManager.Instance.CurrentPlaybackTime = t.ToUniversalTime();
            BeginInvoke((Action)AskTimeline); // posted: after the views that a switch to playback reopens are made
        }

        /// <summary>The client's timeline: tells the time, and in playback asks each source for the hour shown, telling the time again when it answers.</summary>
        private void AskTimeline()
        {
            var utc = EnvironmentManager.Instance.CurrentPlaybackTime;
            var hour = new[] { new TimeInterval(utc.Date.AddHours(utc.Hour), utc.Date.AddHours(utc.Hour + 1)) };
            List<TimelineSequenceSource> sources;
            lock (TimelineSequenceSource.All) sources = TimelineSequenceSource.All.ToList();
            if (_playback.Checked)
                foreach (var source in sources) { source.SequencesRetrieved -= TellTime; source.SequencesRetrieved += TellTime; source.StartGetSequences(hour); }
            TellTime(null, null);
        }

        /// <summary>
        /// Playback time is told only when it is set here or when a timeline source answers, so it
        /// never moves forward by itself. The real client keeps sending this indication while
        /// playback runs.
        /// </summary>
        private void TellTime(object sender, EventArgs e) => BeginInvoke((Action)(() =>
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.PlaybackCurrentTimeIndication, EnvironmentManager.Instance.CurrentPlaybackTime))));

        private void Status(string text) => _status.Text = text;

        private T Try<T>(string what, Func<T> f)
        {
            try { return f(); }
            catch (Exception ex) when (what == null) { return default(T); }
            catch (Exception ex) { Status(what + ": " + ex.GetBaseException().GetType().Name + ": " + ex.GetBaseException().Message); Console.Error.WriteLine(what + ": " + ex); return default(T); }
        }

        private void Try(string what, Action a) => Try<object>(what, () => { a(); return null; });

        #region definitions

        private void LoadDefinitions(string path)
        {
            var asm = Assembly.LoadFrom(path);
            Type[] types;
            try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var t in types.Where(t => Try<bool>(null, () => typeof(PluginDefinition).IsAssignableFrom(t) && !t.IsAbstract)))
            {
                var def = Try("Create " + t.FullName, () => (PluginDefinition)Activator.CreateInstance(t));
                if (def == null || !Try<bool>("Init " + t.Name, () => { def.Init(); return true; })) continue;
                var n = _tree.Nodes.Add(def.Name);
                void Add<TP>(string title, Func<IEnumerable<TP>> list, Func<TP, string> name, Action<TP> init, Action<TP> close)
                {
                    var items = Try(def.Name + " " + title, () => list()?.ToList()) ?? new List<TP>();
                    if (items.Count == 0) return;
                    var g = n.Nodes.Add(title);
                    foreach (var p in items)
                    {
                        Try("Init " + name(p), () => init(p));
                        g.Nodes.Add(new TreeNode(name(p)) { Tag = p });
                        _closers.Insert(0, () => Try("Close " + name(p), () => close(p)));
                    }
                }
                Add("View items", () => def.ViewItemPlugins, p => p.Name, p => p.Init(), p => p.Close());
                Add("Toolbar buttons", () => def.ViewItemToolbarPlugins, p => p.Name, p => p.Init(), p => p.Close());
                Add("Options pages", () => def.OptionsDialogPlugins, p => p.Name, p => p.Init(), p => p.Close());
                Add("Settings panels", () => def.SettingsPanelPlugins, p => p.Title, p => p.Init(), p => p.Close());
                Add("Admin nodes", () => def.ItemNodes, p => p.ItemName, p => { }, p => { });
                Add("Search agents", () => def.SearchAgentPlugins, p => p.Name, p => p.Init(), p => p.Close());
                Add("Search user controls", () => def.SearchUserControlsPlugins, p => p.Name, p => { }, p => { });
                _closers.Add(() => Try("Close " + def.Name, def.Close));
                if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Administrator) n.Nodes.Add(new TreeNode("Plug-in page") { Tag = def });
            }
            // The client's own camera view item: a plain image viewer that image viewer add-ons attach to.
            _tree.Nodes.Add("Built-in").Nodes.Add(new TreeNode("Camera") { Tag = ViewAndLayoutItem.CameraBuiltinId });
            _tree.ExpandAll();
        }

        private void CloseAll()
        {
            _leave();
            foreach (var c in _closers) c();
            Stubs.Camera.CameraServer.StopAll();
        }

        #endregion

        #region right pane

        private void ShowNode(TreeNode node)
        {
            _leave(); _leave = () => { };
            _content.Controls.Clear(); _toolbar.Controls.Clear(); Status("");
            switch (node.Tag)
            {
                case ViewItemPlugin p: OpenView(p.Id, p); break;
                case Guid builtIn: OpenView(builtIn, null); break;
                case OptionsDialogPlugin p:
                    var oc = Try(p.Name, p.GenerateUserControl);
                    if (oc == null) return;
                    Put(oc); Try("Init", oc.Init);
                    SaveButton(() => p.SaveChanges() ? "Saved." : "Not saved: " + p.GetLastSaveError());
                    _leave = () => Try("Close", oc.Close);
                    break;
                case SettingsPanelPlugin p:
                    Try(p.Title, () => Put(HostWpf(p.GenerateUserControl())));
                    SaveButton(() => p.TrySaveChanges(out var err) ? "Saved." : "Not saved: " + err);
                    _leave = () => Try("Close", p.CloseUserControl);
                    break;
                case ItemNode n:
                    var dc = Try(n.ItemName, () => n.ItemManager?.GenerateDetailUserControl());
                    if (dc == null) return;
                    Put(dc); Try("Fill", n.ItemManager.FillUserControl);
                    SaveButton(() => n.ItemManager.ValidateAndSaveUserControl() ? "Saved." : "Not saved.");
                    _leave = () => Try("Release", n.ItemManager.ReleaseUserControl);
                    break;
                case VideoOS.Platform.Search.SearchAgentPlugin p: // the search form (Search.cs)
                    var sp = new SearchPanel(p, _tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).SelectMany(g => g.Nodes.Cast<TreeNode>()).Select(t => t.Tag).OfType<VideoOS.Platform.Search.SearchUserControlsPlugin>()); Put(sp); _leave = sp.CloseAll;
                    break;
                case PluginDefinition d:
                    var uc = Try(d.Name, d.GenerateUserControl);
                    if (uc != null) Put(uc);
                    break;
                case null: break;
                default: Status(node.Text + " (" + node.Tag.GetType().Name + ")"); break;
            }
        }

        private void Put(Control c) { c.Dock = DockStyle.Fill; _content.Controls.Add(c); }

        private void SaveButton(Func<string> save)
        {
            var b = new Button { Text = "Save", AutoSize = true };
            b.Click += (s, e) => Try("Save", () => Status(save()));
            _toolbar.Controls.Add(b);
        }

        /// <summary>Puts a WPF control in an ElementHost (in its own method: under Mono WPF does not load).</summary>
        private static Control HostWpf(System.Windows.UIElement wpf) => new System.Windows.Forms.Integration.ElementHost { Child = wpf };

        private void Reopen()
        {
            if (_tree.SelectedNode != null && (_tree.SelectedNode.Tag is ViewItemPlugin || _tree.SelectedNode.Tag is Guid)) ShowNode(_tree.SelectedNode);
        }

        /// <summary>Builds a one-pane view of a view item kind on the chosen device and shows it with its toolbar buttons.</summary>
        private void OpenView(Guid kind, ViewItemPlugin plugin)
        {
            var device = _devices.SelectedItem as Item;
            var serverId = EnvironmentManager.Instance.MasterSite.ServerId;
            var window = new Item(new FQID(serverId, Guid.NewGuid(), Kind.Window), "Main window");
            // Each view built here holds a single pane that covers the whole layout, so a view
            // item always gets the full view. The real client's views can hold many panes side by
            // side.
            var view = new ViewAndLayoutItem(new FQID(serverId, window.FQID.ObjectId, Guid.NewGuid(), FolderType.No, Kind.View), "View", new[] { new Rectangle(0, 0, 1000, 1000) });
            window.AddChild(view);
            var props = new Dictionary<string, string>();
            if (device != null) { props["CurrentCameraId"] = device.FQID.ObjectId.ToString(); props[ClientControl.EmbeddedCameraFQIDProperty] = device.FQID.ToXmlNode().OuterXml; }
            var viewItem = view.AddViewItem(kind, props);
            viewItem.FQID.ObjectId = kind; // the same id on every run, so that the stored properties come back
            var wi = new WindowInformation { Window = window, ViewAndLayoutItem = view };
            var closers = new List<Action>();

            if (plugin != null && Arg("control") != null) Try(Arg("control"), () => closers.Add(HostedControl(Arg("control"), device, window)));
            else if (plugin != null)
            {
                var manager = Try(plugin.Name, plugin.GenerateViewItemManager);
                if (manager == null) return;
                manager.FQID = viewItem.FQID; manager.WindowInformation = wi;
                Try("LoadProperties", manager.LoadProperties);
                if (device != null && device.FQID.Kind == Kind.Camera) manager.SetProperty(ClientControl.EmbeddedCameraFQIDProperty, device.FQID.ToXmlNode().OuterXml);
                Try("PropertiesLoaded", manager.PropertiesLoaded);
                var uc = Try("GenerateViewItemUserControl", manager.GenerateViewItemUserControl);
                if (uc != null)
                {
                    uc.WindowInformation = wi; Try("Init", uc.Init); Put(uc); // laid out after Init, as in the client
                    uc.SelectRequestEvent += (s, e) => uc.Selected = true; uc.Selected = true;
                    closers.Add(() => { uc.Close(); uc.Dispose(); manager.SaveProperties(); });
                }
                else Try("WPF view item", () => Put(HostWpf(WpfViewItem(manager, wi, closers))));
            }
            else if (device != null) Try("Image viewer", () => closers.Add(ImageViewer(device, wi)));

            // Toolbar buttons: one instance per view item, where the plug-in places it.
            foreach (var tp in _tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).SelectMany(g => g.Nodes.Cast<TreeNode>()).Select(n => n.Tag).OfType<ViewItemToolbarPlugin>())
            {
                var place = tp.ViewItemToolbarPlaceDefinition;
                if (place.ViewItemIds.Count > 0 && !place.ViewItemIds.Contains(kind)) continue;
                if (place.WorkSpaceIds.Count > 0 && !place.WorkSpaceIds.Contains(ClientControl.Instance.ShownWorkSpace.FQID.ObjectId)) continue;
                if (place.WorkSpaceStates.Count > 0 && !place.WorkSpaceStates.Contains(ClientControl.Instance.WorkSpaceState)) continue;
                var inst = Try(tp.Name, tp.GenerateViewItemToolbarPluginInstance);
                if (inst == null || !Try<bool>("Init " + tp.Name, () => { inst.Init(viewItem, window); return true; })) continue;
                var b = new Button { AutoSize = true, TextImageRelation = TextImageRelation.ImageBeforeText };
                var tip = new ToolTip();
                void Look() { b.Text = inst.Title ?? tp.Name; b.Image = inst.Icon; b.Visible = inst.Visible; b.Enabled = inst.Enabled; b.FlatStyle = inst.Selected ? FlatStyle.Flat : FlatStyle.Standard; tip.SetToolTip(b, inst.Tooltip); }
                EventHandler changed = (s, e) => BeginInvoke((Action)(() => { if (!b.IsDisposed) Look(); })); // the form: the button may have no handle yet
                Look(); inst.PropertyChangedEvent += changed;
                b.Click += (s, e) => Try(tp.Name, inst.Activate);
                _toolbar.Controls.Add(b);
                closers.Insert(0, () => { inst.PropertyChangedEvent -= changed; inst.Close(); tip.Dispose(); });
            }
            _leave = () => { foreach (var c in closers) Try("Close view", c); };
        }

        /// <summary>--control "type": the product's Windows Forms control that a WPF view item hosts, made on (device, window) and selected, as its WPF wrapper does.</summary>
        private Action HostedControl(string type, Item device, Item window)
        {
            var t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(type)).First(x => x != null);
            var c = (Control)Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { device, window }, null);
            t.GetProperty("Selected")?.SetValue(c, true); Put(c);
            return () => { t.GetMethod("KillUserControl")?.Invoke(c, null); c.Dispose(); };
        }

        private static System.Windows.UIElement WpfViewItem(ViewItemManager manager, WindowInformation wi, List<Action> closers)
        {
            var wuc = manager.GenerateViewItemWpfUserControl();
            wuc.WindowInformation = wi; wuc.Init();
            closers.Add(() => { wuc.Close(); manager.SaveProperties(); });
            return wuc;
        }

        /// <summary>The built-in camera view: live frames in a picture box, offered to the image viewer add-ons.</summary>
        private Action ImageViewer(Item camera, WindowInformation wi)
        {
            var box = new PictureBox { SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Black };
            Put(box);
            var source = new VideoOS.Platform.Live.JPEGLiveSource(camera);
            var addOn = new ImageViewerAddOn { CameraFQID = camera.FQID, WindowInformation = wi, Size = box.Size, PaintSize = box.Size };
            source.LiveContentEvent += (s, e) =>
            {
                var content = (e as VideoOS.Platform.Live.LiveContentEventArgs)?.LiveContent;
                if (content?.Content == null || box.IsDisposed) return;
                var img = Image.FromStream(new MemoryStream(content.Content));
                box.BeginInvoke((Action)(() => { var old = box.Image; box.Image = img; old?.Dispose(); var first = old == null; addOn.ImageSize = img.Size; if (first) addOn.OnLiveStreamInformation(new LiveStreamInformationEventArgs { LiveStreamActive = true, ImageSize = img.Size }); }));
            };
            box.Resize += (s, e) => { addOn.Size = addOn.PaintSize = box.Size; };
            box.MouseClick += (s, e) => addOn.OnMouseClick(e);
            box.MouseMove += (s, e) => addOn.OnMouseMove(e);
            source.Init(); source.LiveModeStart = true;
            BeginInvoke((Action)(() => { addOn.Location = box.PointToScreen(Point.Empty); ClientControl.Instance.OnNewImageViewerControl(addOn); }));
            return () => { source.Close(); addOn.OnClose(); };
        }

        #endregion

        #region scripted runs

        private TreeNode Find(Func<TreeNode, bool> match)
        {
            IEnumerable<TreeNode> All(TreeNodeCollection c) => c.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));
            return All(_tree.Nodes).FirstOrDefault(match);
        }

        private void StartScript()
        {
            if (Arg("item") != null)
                _devices.SelectedItem = _devices.Items.Cast<Item>().FirstOrDefault(i => i.Name == Arg("item")) ?? _devices.SelectedItem;
            var wanted = Arg("open") ?? Arg("admin") ?? Arg("options");
            if (wanted != null)
            {
                var node = Find(n => n.Tag != null && n.Text == wanted && (Arg("open") == null ? n.Tag is ItemNode || n.Tag is OptionsDialogPlugin || n.Tag is SettingsPanelPlugin : n.Tag is ViewItemPlugin || n.Tag is Guid || n.Tag is VideoOS.Platform.Search.SearchAgentPlugin));
                if (node != null) _tree.SelectedNode = node; else Status("Not found: " + wanted);
            }
            if (Arg("screenshot") == null) return;
            var timer = new Timer { Interval = (int)(double.Parse(Arg("after", "5"), System.Globalization.CultureInfo.InvariantCulture) * 1000) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                // Mono's DrawToBitmap paints the form without its children: copy the screen area instead.
                var r = Rectangle.Intersect(Bounds, Screen.PrimaryScreen.Bounds);
                using (var bmp = new Bitmap(r.Width, r.Height))
                {
                    using (var g = Graphics.FromImage(bmp)) g.CopyFromScreen(r.Location, Point.Empty, r.Size);
                    bmp.Save(Arg("screenshot"), System.Drawing.Imaging.ImageFormat.Png);
                }
                Close();
            };
            timer.Start();
        }

        #endregion
    }
}
