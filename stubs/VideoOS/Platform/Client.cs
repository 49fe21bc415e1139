// Stand-in for the host SDK's namespace VideoOS.Platform.Client: the base classes of the client plug-ins
// (view items, view item toolbar buttons, options pages, settings panels, side panels, timeline sources,
// export), the image viewer add-on, themes, and ClientControl (in VideoOS.Platform) with its events.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

namespace VideoOS.Platform.Client
{
    public enum ThemeType { Dark, Light }

    /// <summary>Colours of the client's theme.</summary>
    public class Theme
    {
        public ThemeType ThemeType { get; set; } = ThemeType.Dark;
        private bool Dark => ThemeType == ThemeType.Dark;
        public Color BackgroundColor => Dark ? Color.FromArgb(38, 38, 38) : Color.FromArgb(242, 242, 242);
        public Color TextColor => Dark ? Color.FromArgb(220, 220, 220) : Color.FromArgb(30, 30, 30);
        public Color BorderColor => Dark ? Color.FromArgb(70, 70, 70) : Color.FromArgb(190, 190, 190);
        public Color GradientStartColor => Dark ? Color.FromArgb(50, 50, 50) : Color.FromArgb(230, 230, 230);
        public Color SeparatorLinesColor => Dark ? Color.FromArgb(60, 60, 60) : Color.FromArgb(200, 200, 200);
        public Color ViewItemHeaderColor => Dark ? Color.FromArgb(28, 28, 28) : Color.FromArgb(220, 220, 220);
        public Color ViewItemHeaderTextColor => TextColor;
        public Color ViewItemSelectedHeaderColor => Color.FromArgb(0, 110, 180);
        public Color ViewItemSelectedHeaderTextColor => Color.White;
    }

    /// <summary>Where a view item sits: its window and the view and layout item.</summary>
    public class WindowInformation
    {
        public Item Window { get; set; }
        public Guid WindowId => Window?.FQID?.ObjectId ?? Guid.Empty;
        public ViewAndLayoutItem ViewAndLayoutItem { get; set; }
    }

    #region view items

    /// <summary>A kind of view item the client offers; makes a manager per view item.</summary>
    public abstract class ViewItemPlugin
    {
        public abstract Guid Id { get; }
        public abstract Image Icon { get; }
        public abstract string Name { get; }
        public virtual bool IsPrintEnabled => true;
        public abstract void Init();
        public abstract void Close();
        public abstract ViewItemManager GenerateViewItemManager();
    }

    /// <summary>One view item: its properties (stored per view) and its user control.</summary>
    public abstract class ViewItemManager
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

        protected ViewItemManager(string type) { Type = type; FQID = new FQID(EnvironmentManager.Instance.MasterSite.ServerId, Guid.NewGuid(), Kind.View); }

        public string Type { get; }
        public FQID FQID { get; set; }
        public WindowInformation WindowInformation { get; set; }
        public Dictionary<string, string> Properties => _properties;

        public string GetProperty(string key) => _properties.TryGetValue(key, out var v) ? v : null;
        /// <summary>Sets a property; a changed value raises <see cref="PropertyChangedEvent"/>.</summary>
        public void SetProperty(string key, string value)
        {
            var changed = !_properties.TryGetValue(key, out var old) || old != value;
            _properties[key] = value;
            if (changed) PropertyChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler PropertyChangedEvent;

        /// <summary>Writes the properties to the view's store (the options store, keyed by this view item).</summary>
        public void SaveProperties()
        {
            var doc = new System.Xml.XmlDocument();
            var root = doc.CreateElement("properties");
            foreach (var p in _properties)
            {
                var e = doc.CreateElement("property");
                e.SetAttribute("key", p.Key);
                e.SetAttribute("value", p.Value ?? "");
                root.AppendChild(e);
            }
            Configuration.Instance.SaveOptionsConfiguration(FQID.ObjectId, true, root);
        }

        /// <summary>Reads the properties back (called by the host before <see cref="PropertiesLoaded"/>).</summary>
        public void LoadProperties()
        {
            var node = Configuration.Instance.GetOptionsConfiguration(FQID.ObjectId, true);
            if (node == null) return;
            foreach (System.Xml.XmlElement e in node.SelectNodes("property"))
                _properties[e.GetAttribute("key")] = e.GetAttribute("value");
        }

        public virtual void PropertiesLoaded() { }
        public virtual ViewItemUserControl GenerateViewItemUserControl() => null;
        public virtual IEnumerable<TimelineSequenceSource> TimelineSequenceSources => Enumerable.Empty<TimelineSequenceSource>();
        // Last: Mono reads the signatures of the virtuals before an overridden one, and this one's does not load without WPF.
        public virtual ViewItemWpfUserControl GenerateViewItemWpfUserControl() => null;
    }

    /// <summary>The Windows Forms control of a view item.</summary>
    public class ViewItemUserControl : UserControl
    {
        private bool _selected;

        public WindowInformation WindowInformation { get; set; }
        public virtual void Init() { }
        public virtual void Close() { }
        public virtual void Print() { }
        public virtual bool Maximizable => true;
        public virtual bool Selectable => true;
        public virtual bool ShowToolbar => true;
        public virtual bool Selected
        {
            get => _selected;
            set { _selected = value; SelectionChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler SelectionChanged;

        /// <summary>Asks the host to select this view item (as a mouse click would).</summary>
        public void FireSelectRequestEvent() { SelectRequestEvent?.Invoke(this, EventArgs.Empty); }
        public event EventHandler SelectRequestEvent;

        /// <summary>Tells the host that the view item was clicked (the host selects it).</summary>
        public void FireClickEvent() { ClickEvent?.Invoke(this, EventArgs.Empty); }
        public event EventHandler ClickEvent;

        /// <summary>Tells the host that the view item was double-clicked (the host maximizes it).</summary>
        public void FireDoubleClickEvent() { DoubleClickEvent?.Invoke(this, EventArgs.Empty); }
        public event EventHandler DoubleClickEvent;
    }

    /// <summary>The WPF control of a view item.</summary>
    public class ViewItemWpfUserControl : System.Windows.Controls.UserControl
    {
        private bool _selected;

        public WindowInformation WindowInformation { get; set; }
        public virtual void Init() { }
        public virtual void Close() { }
        public virtual bool Maximizable => true;
        public virtual bool Selectable => true;
        public virtual bool ShowToolbar => true;
        public virtual bool Selected
        {
            get => _selected;
            set { _selected = value; SelectionChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler SelectionChanged;
        /// <summary>Asks the host to select this view item (as a mouse click would).</summary>
        public void FireSelectRequestEvent() { SelectRequestEvent?.Invoke(this, EventArgs.Empty); }
        public event EventHandler SelectRequestEvent;
    }

    #endregion

    #region view item toolbar

    public enum ToolbarPluginOverflowMode { Never, AsNeeded, Always, AlwaysInOverflow }
    public enum ViewItemToolbarPlaceDefinition { ViewItemKind, WorkSpace, All }

    /// <summary>A button the client adds to the toolbar of view items; makes an instance per view item.</summary>
    public abstract class ViewItemToolbarPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public virtual ToolbarPluginOverflowMode ToolbarPluginOverflowMode => ToolbarPluginOverflowMode.AsNeeded;
        /// <summary>Where the button is shown: the view item kinds and workspaces.</summary>
        public ViewItemToolbarPlaceDefinitionInfo ViewItemToolbarPlaceDefinition { get; } = new ViewItemToolbarPlaceDefinitionInfo();
        public abstract void Init();
        public abstract void Close();
        public abstract ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance();
    }

    /// <summary>The view item kinds and workspaces a toolbar button is shown on.</summary>
    public class ViewItemToolbarPlaceDefinitionInfo
    {
        public List<Guid> ViewItemIds { get; set; } = new List<Guid>();
        public List<Guid> WorkSpaceIds { get; set; } = new List<Guid>();
        public List<WorkSpaceState> WorkSpaceStates { get; set; } = new List<WorkSpaceState>();
    }

    /// <summary>A toolbar button on one view item.</summary>
    public abstract class ViewItemToolbarPluginInstance
    {
        private string _title, _tooltip;
        private Image _icon;
        private bool _enabled = true, _visible = true, _selected;

        public string Title { get => _title; set { _title = value; Changed(); } }
        public string Tooltip { get => _tooltip; set { _tooltip = value; Changed(); } }
        public Image Icon { get => _icon; set { _icon = value; Changed(); } }
        public bool Enabled { get => _enabled; set { _enabled = value; Changed(); } }
        public bool Visible { get => _visible; set { _visible = value; Changed(); } }
        public bool Selected { get => _selected; set { _selected = value; Changed(); } }

        /// <summary>Raised when the button's look changes, so that the host redraws it.</summary>
        public event EventHandler PropertyChangedEvent;
        private void Changed() => PropertyChangedEvent?.Invoke(this, EventArgs.Empty);

        public abstract void Init(Item viewItemInstance, Item window);
        public abstract void Activate();
        public abstract void Close();
    }

    #endregion

    #region options, settings and side panels

    /// <summary>A page of the client's options dialog.</summary>
    public abstract class OptionsDialogPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract OptionsDialogUserControl GenerateUserControl();
        public abstract bool SaveChanges();
        public virtual string GetLastSaveError() => null;

        /// <summary>Writes the page's own properties to the options store (per user or shared).</summary>
        protected void SaveProperties(bool userPrivate)
        {
            var doc = new System.Xml.XmlDocument();
            Configuration.Instance.SaveOptionsConfiguration(Id, userPrivate, doc.CreateElement("properties"));
        }
    }

    /// <summary>The Windows Forms control of an options page.</summary>
    public class OptionsDialogUserControl : UserControl
    {
        public virtual void Init() { }
        public virtual void Close() { }
    }

    /// <summary>A WPF page of the client's settings.</summary>
    public abstract class SettingsPanelPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Title { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract System.Windows.Controls.UserControl GenerateUserControl();
        public abstract void CloseUserControl();
        public abstract bool TrySaveChanges(out string errorMessage);
    }

    /// <summary>A panel at the side of a workspace.</summary>
    public abstract class SidePanelPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();
    }

    #endregion

    #region image viewer add-on

    public class PassRequestEventArgs : EventArgs
    {
        public bool Pass { get; set; } = true;
    }

    public class LiveStreamInformationEventArgs : EventArgs
    {
        public bool LiveStreamActive { get; set; }
        public Size ImageSize { get; set; }
    }

    /// <summary>Access to one image viewer of the client: its camera, its area and the mouse on it.</summary>
    public class ImageViewerAddOn
    {
        public FQID CameraFQID { get; set; }
        public WindowInformation WindowInformation { get; set; }
        /// <summary>Position and size of the viewer on the screen.</summary>
        public Point Location { get; set; }
        public Size Size { get; set; }
        /// <summary>The area the image is painted in (inside the viewer, keeping the aspect ratio).</summary>
        public Size PaintSize { get; set; }
        public Size ImageSize { get; set; }

        public event MouseEventHandler MouseClickEvent;
        public event MouseEventHandler MouseMoveEvent;
        public event EventHandler CloseEvent;
        public event EventHandler<PassRequestEventArgs> StopLiveEvent;
        public event EventHandler<LiveStreamInformationEventArgs> LiveStreamInformationEvent;

        /// <summary>Turns a point in the viewer into a position relative to the image (0..1 on each axis).</summary>
        public Tuple<double, double> ConvertUserControlToRelativeImagePosition(Point point)
        {
            var paint = PaintSize.IsEmpty ? Size : PaintSize;
            if (paint.Width <= 0 || paint.Height <= 0) return Tuple.Create(0.0, 0.0);
            var offX = (Size.Width - paint.Width) / 2.0;
            var offY = (Size.Height - paint.Height) / 2.0;
            double Clamp(double v) => Math.Max(0, Math.Min(1, v));
            return Tuple.Create(Clamp((point.X - offX) / paint.Width), Clamp((point.Y - offY) / paint.Height));
        }

        // Typed object so that the class loads under Mono (no WPF); the values are WPF UIElements.
        private readonly Dictionary<Guid, object> _overlays = new Dictionary<Guid, object>();

        /// <summary>The WPF elements laid over the image, by overlay id (the host program draws them).</summary>
        public IReadOnlyDictionary<Guid, object> Overlays => _overlays;

        /// <summary>Lays a WPF element over the image on a layer; returns the id to remove it with.</summary>
        public Guid SetOverlay(System.Windows.UIElement overlay, int layer, bool visible, bool scaleToImage, bool hitTestVisible,
            double opacity, DockStyle horizontalDock, DockStyle verticalDock, int horizontalMargin, int verticalMargin)
        {
            var id = Guid.NewGuid();
            overlay.Visibility = visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            overlay.IsHitTestVisible = hitTestVisible;
            overlay.Opacity = opacity;
            System.Windows.Controls.Panel.SetZIndex(overlay, layer);
            _overlays[id] = overlay;
            return id;
        }

        /// <summary>Takes an overlay laid by <see cref="SetOverlay"/> off the image.</summary>
        public void RemoveOverlay(Guid overlayId) => _overlays.Remove(overlayId);

        // Raised by the host program.
        public void OnMouseClick(MouseEventArgs e) => MouseClickEvent?.Invoke(this, e);
        public void OnMouseMove(MouseEventArgs e) => MouseMoveEvent?.Invoke(this, e);
        public void OnClose() => CloseEvent?.Invoke(this, EventArgs.Empty);
        public bool OnStopLive() { var a = new PassRequestEventArgs(); StopLiveEvent?.Invoke(this, a); return a.Pass; }
        public void OnLiveStreamInformation(LiveStreamInformationEventArgs e) => LiveStreamInformationEvent?.Invoke(this, e);
    }

    public delegate void NewImageViewerControlHandler(ImageViewerAddOn imageViewerAddOn);

    #endregion

    #region audio player

    /// <summary>The client's audio player for one microphone; mutes or plays it (here: keeps the state).</summary>
    public class AudioPlayerControl : UserControl
    {
        public FQID MicrophoneFQID { get; set; }
        public bool Mute { get; set; } = true;
        public bool Connected { get; private set; }
        public void Initialize() { }
        public void Connect() { Connected = MicrophoneFQID != null; }
        public void Disconnect() { Connected = false; }
        public void Close() { Connected = false; }
    }

    #endregion

    #region export

    /// <summary>What to export: the devices, the period and the destination folder.</summary>
    public class ExportParameters
    {
        public List<Item> Items { get; set; } = new List<Item>();
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string DestinationPath { get; set; }
        public string ExportName { get; set; }
    }

    /// <summary>A plug-in's part of an export.</summary>
    public abstract class ExportManager
    {
        protected ExportManager(ExportParameters exportParameters) { ExportParameters = exportParameters; }
        public ExportParameters ExportParameters { get; }
        /// <summary>How far the plug-in's part of the export is, in percent (read by the host).</summary>
        public int Progress { get; set; }
        public abstract void ExportStarting();
        public abstract void ExportComplete();
        public virtual void ExportCancelled() { }
    }

    #endregion
}

namespace VideoOS.Platform
{
    using VideoOS.Platform.Client;

    /// <summary>The client application: theme, workspaces, image viewers, printing.</summary>
    public class ClientControl
    {
        private static ClientControl _instance;
        public static ClientControl Instance => _instance ?? (_instance = new ClientControl());

        public static readonly Guid LiveBuildInWorkSpaceId = new Guid("00000002-0000-0000-0000-00000000bb01");
        public static readonly Guid PlaybackBuildInWorkSpaceId = new Guid("00000002-0000-0000-0000-00000000bb02");
        public const string EmbeddedCameraFQIDProperty = "EmbeddedCameraFQID";

        private WorkSpaceState _workSpaceState = WorkSpaceState.Normal;
        private Item _shownWorkSpace;
        private readonly List<Control> _themed = new List<Control>();

        public Theme Theme { get; } = new Theme();

        public Item ShownWorkSpace
        {
            get => _shownWorkSpace ?? (_shownWorkSpace = new Item(new FQID(EnvironmentManager.Instance.MasterSite.ServerId, LiveBuildInWorkSpaceId, Kind.View), "Live"));
            set
            {
                _shownWorkSpace = value;
                EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.ShownWorkSpaceChangedIndication, value));
            }
        }

        public WorkSpaceState WorkSpaceState
        {
            get => _workSpaceState;
            set
            {
                _workSpaceState = value;
                EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.WorkSpaceStateChangedIndication, value));
            }
        }

        /// <summary>Switches the theme, recolours the registered controls and tells the receivers.</summary>
        public void SetTheme(ThemeType type)
        {
            Theme.ThemeType = type;
            foreach (var c in _themed.ToList()) ApplyTheme(c);
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.ThemeChangedIndication, type));
        }

        public void RegisterUIControlForAutoTheming(Control control)
        {
            if (control == null) return;
            _themed.Add(control);
            control.Disposed += (s, e) => _themed.Remove(control);
            ApplyTheme(control);
        }

        /// <summary>WPF controls take the theme's colours as their background and foreground.</summary>
        public void RegisterUIControlForAutoTheming(System.Windows.Controls.Control control)
        {
            if (control == null) return;
            var bg = Theme.BackgroundColor; var fg = Theme.TextColor;
            control.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(bg.A, bg.R, bg.G, bg.B));
            control.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(fg.A, fg.R, fg.G, fg.B));
        }

        private void ApplyTheme(Control control)
        {
            control.BackColor = Theme.BackgroundColor;
            control.ForeColor = Theme.TextColor;
        }

        /// <summary>Raised by the host program when it shows a new image viewer.</summary>
        public event NewImageViewerControlHandler NewImageViewerControlEvent;
        public void OnNewImageViewerControl(ImageViewerAddOn addOn) => NewImageViewerControlEvent?.Invoke(addOn);

        public AudioPlayerControl GenerateAudioPlayerControl() => new AudioPlayerControl();

        /// <summary>Prints an image with a title and a description (sent to the default printer).</summary>
        public void Print(Image image, string title, string description)
        {
            using (var doc = new System.Drawing.Printing.PrintDocument())
            {
                doc.DocumentName = title;
                doc.PrintPage += (s, e) =>
                {
                    e.Graphics.DrawString(title + Environment.NewLine + description, SystemFonts.DefaultFont, Brushes.Black, e.MarginBounds.Location);
                    var r = e.MarginBounds;
                    r.Y += 40; r.Height -= 40;
                    if (image != null) e.Graphics.DrawImage(image, r);
                };
                doc.Print();
            }
        }
    }
}
