using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Timers;
using System.Windows.Forms;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Tracking;
using PelreTro.Client;
using PelreTro.Utility;
using Intermediate_Utility;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace PelreTro
{
    /// <summary>
    /// Plugin entry point for the client. Init builds the toolbar, options dialog and view item
    /// lists that the client reads through the overriding properties below, and Close empties them
    /// again.
    /// </summary>
    public class VideoDewarpDefinition : PluginDefinition
    {
        /// <summary>
        /// Fires OnTimedEvent once a second on a thread pool thread, not the UI thread, so whatever
        /// PerformanceMonitor.Measure touches must tolerate that.
        /// </summary>
        readonly System.Timers.Timer timer = new System.Timers.Timer(1000);
        private static Image _treeNodeImage;
        private static Image _topTreeNodeImage;
        private static Image _cameraImage;
        private static Image _toolsImage;
        private static Image _snapshotImage;
        private static Image _copyImage;

        List<OptionsDialogPlugin> _optionsDialogPlugins = new List<OptionsDialogPlugin>();
        List<ViewItemPlugin> _viewItemPlugin = new List<ViewItemPlugin>();
        List<ViewItemToolbarPlugin> _viewItemToolbarPlugins = new List<ViewItemToolbarPlugin>();
        List<ItemNode> _itemNodes = new List<ItemNode>();
        List<SidePanelPlugin> _sidePanelPlugins = new List<SidePanelPlugin>();
        List<string> _messageIdStrings = new List<string>();
        List<SecurityAction> _securityActions = new List<SecurityAction>();

        /// <summary>
        /// SelectCamera is pinned to 0 and the rest follow in order, so inserting a member in the
        /// middle shifts the value of every later one.
        /// </summary>
        public enum MessageType
        {
            SelectCamera = 0,
            ConfigureDewarper,
            MountTypeCeiling,
            MountTypeWall,
            MountTypeDesk,
            TakeSnapshot,
            CopyToClipboard
        }

        /// <summary>
        /// Payload that says which action was requested and for which view item and window.
        /// </summary>
        public class MessageData
        {
            public MessageType MessageType { get; set; }
            public FQID ViewItemInstanceFQID { get; set; }
            public FQID WindowFQID { get; set; }
        }

        internal static Image TreeNodeImage { get { return _treeNodeImage; } }

        /// <summary>
        /// These GUIDs identify the plugin and its stored data to the platform; changing one
        /// orphans whatever was registered or saved under the old value.
        /// </summary>
        internal static Guid VideoDewarpingPluginId = new Guid("AB23FC7A-F8C0-4249-9306-A2F95E97BEDD");
        internal static Guid VideoDewarpingKind = new Guid("E64EF5AA-AE9F-47F3-83D3-E48F7E842913");
        internal static Guid VideoDewarpingViewItemPlugin = new Guid("C5E400D5-1742-4D07-8138-B6C00CE3A7C3");

        internal static Guid MyPropertyId = new Guid("043D35E9-9161-4535-8938-0EF676C493F2");
        /// <summary>
        /// PrivateProperties and FollowServerProperties differ from MyPropertyId only in the last
        /// digit; each names a separate stored options block and they must stay distinct.
        /// </summary>
        internal static Guid PrivateProperties = new Guid("043D35E9-9161-4535-8938-0EF676C493F3");
        internal static Guid FollowServerProperties = new Guid("043D35E9-9161-4535-8938-0EF676C493F4");
        internal static Guid DewarpOptionsDialog = new Guid("C7E01972-C9F2-4625-8F76-F902B8BC3EF2");

        internal static string SetViewItemBackgroundMessage = "PelreTro.SetViewItemBackgroundMessage";
        internal static string ViewItemBackgroundMessageChanged = "PelreTro.ViewItemBackgroundMessageChanged";

        /// <summary>
        /// Setting key names; a renamed key no longer matches values stored under the old name.
        /// </summary>
        internal readonly static string JoystickSensitivity = "JoystickSensitivity";
        internal readonly static string Renderer = "Renderer";
        internal readonly static string ShowFPS = "ShowFPS";
        internal readonly static string ThumbnailsFolder = "Dewarp_thumbnails";
        internal readonly static string SnapshotPath = "SnapshotFolder";
        internal readonly static string EnableSnapshot = "EnableSnapshot";
        internal readonly static string AllowOperatorControl = "AllowOperatorControl";

        public static Dictionary<string, string> DewarpPosition = new Dictionary<string, string>();

        public static string DevicesWithDynamicFPSEnabled = "";

        /// <summary>
        /// Starts as true, so a failed or skipped admin check leaves the user treated as admin.
        /// </summary>
        internal static bool isAdmin = true;
        static PerformanceMonitor performanceMonitor = new PerformanceMonitor();
        // true==yes/on, false==no/off, null=unknown
        public static bool? isHwAccActive = null;

        /// <summary>
        /// Loads the toolbar and tree icons once from embedded resources. A missing resource leaves
        /// its image null instead of throwing. The resource names are built from the assembly name,
        /// so renaming the assembly breaks them.
        /// </summary>
        static VideoDewarpDefinition()
        {
            // Load the "TreeNode Image"
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            string ns = myAssembly.GetName().Name;
            Stream imageStream = null;
            Stream cameraImageStream = null;
            Stream toolsImageStream = null;
            Stream snapshotImageStream = null;
            Stream copyImageToClipboardStream = null;

            cameraImageStream = myAssembly.GetManifestResourceStream(ns + ".Resources.CameraDark_16x16.png");
            toolsImageStream = myAssembly.GetManifestResourceStream(ns + ".Resources.SettingsDark_16x16.png");
            snapshotImageStream = myAssembly.GetManifestResourceStream(ns + ".Resources.Save.png");
            copyImageToClipboardStream = myAssembly.GetManifestResourceStream(ns + ".Resources.Copy.png");
            imageStream = myAssembly.GetManifestResourceStream(ns + ".Resources.Dewarp.png");
            if (imageStream != null)
            {
                _treeNodeImage = Image.FromStream(imageStream);
            }
            if (cameraImageStream != null)
            {
                _cameraImage = Image.FromStream(cameraImageStream);
            }
            if (toolsImageStream != null)
            {
                _toolsImage = Image.FromStream(toolsImageStream);
            }
            // Reads the settings stream a second time and replaces the plain image from above with
            // a copy tinted for the current client theme; the camera, snapshot and copy icons get
            // the same tint below.
            if (toolsImageStream != null)
            {
                toolsImageStream.Position = 0;
                _toolsImage = Image.FromStream(toolsImageStream);
                _toolsImage = Telvonex.OptimizerCommon.UI.Util.ImageManipulator.Colorize(_toolsImage, ClientControl.Instance.Theme.ThemeType == ThemeType.Dark ? Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey2 : Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey7);
            }
            if (cameraImageStream != null)
            {
                cameraImageStream.Position = 0;
                _cameraImage = Image.FromStream(cameraImageStream);
                _cameraImage = Telvonex.OptimizerCommon.UI.Util.ImageManipulator.Colorize(_cameraImage, ClientControl.Instance.Theme.ThemeType == ThemeType.Dark ? Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey2 : Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey7);
            }
            if (snapshotImageStream != null)
            {
                _snapshotImage = Image.FromStream(snapshotImageStream);
                _snapshotImage = Telvonex.OptimizerCommon.UI.Util.ImageManipulator.Colorize(_snapshotImage, ClientControl.Instance.Theme.ThemeType == ThemeType.Dark ? Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey2 : Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey7);
            }
            if (copyImageToClipboardStream != null)
            {
                _copyImage = Image.FromStream(copyImageToClipboardStream);
                _copyImage = Telvonex.OptimizerCommon.UI.Util.ImageManipulator.Colorize(_copyImage, ClientControl.Instance.Theme.ThemeType == ThemeType.Dark ? Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey2 : Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey7);
            }
            Stream imageServerStream = myAssembly.GetManifestResourceStream(ns + ".Resources.Server.png");
            if (imageServerStream != null)
            {
                _topTreeNodeImage = Image.FromStream(imageServerStream);
            }

        }

        /// <summary>
        ///  Initialize the Plugin
        /// </summary>
        public override void Init()
        {
            // Logging is set up first so that later failures in Init can be logged.
            Log.Init(new Telvonex.OptimizerCommon.Util.OptimizerLogger(false));

            var version = Assembly.GetExecutingAssembly().GetName().Version;
            Log.Info("Dewarp plugin version: {0}", version);

            // Usage tracking is optional; if it fails, the error is logged and plugin startup
            // carries on.
            try
            {
                Tracker.Init("Dewarp");
                var properties = GetHardwareProperties();
                Tracker.Instance.TrackEvent("Session started", properties);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to init application tracking", ex);
            }
            // Get Admin Status
            try
            {
                IUserConfigurationService configurationService = new UserConfigurationService();
                isAdmin = configurationService.IsAdmin();

            }
            catch (UriFormatException e)
            {
                Log.Error("Admin checked fail, exported client?", e.Message);
            }
            // for thinclient and web client
            catch (TypeLoadException)
            {
                Log.Error("Admin check not supported on this platform (TypeLoadException).");
                isAdmin = true;
            }

            // Create toolbar button
            DewarpSettingsManager.Load();
            if (DewarpSettingsManager.GlobalEnableSnapshot)
            {
                _viewItemToolbarPlugins.Add(new SetViewItemBackgroundViewItemToolbarPlugin(MessageType.TakeSnapshot, _snapshotImage, "Create snapshot"));
            }
            _viewItemToolbarPlugins.Add(new SetViewItemBackgroundViewItemToolbarPlugin(MessageType.CopyToClipboard, _copyImage, "Copy to Clipboard"));
            _viewItemToolbarPlugins.Add(new SetViewItemBackgroundViewItemToolbarPlugin(MessageType.SelectCamera, _cameraImage, "Select Camera"));
            _viewItemToolbarPlugins.Add(new SetViewItemBackgroundViewItemToolbarPlugin(MessageType.ConfigureDewarper, _toolsImage, "Configure Optimizer dewarping view"));

            // Options Dialog
            _optionsDialogPlugins.Add(new DewarpOptionsDialogPlugin());

            // View Item Plugin
            _viewItemPlugin.Add(new DewarpViewItemPlugin());
            // The monitor is initialised before the timer starts, so the first Measure call finds
            // it ready.
            performanceMonitor.Init();
            timer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            timer.Interval = 1000;
            timer.AutoReset = true;
            timer.Enabled = true;
            timer.Start();
        }

        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            performanceMonitor.Measure();
        }

        public override void Close()
        {
            // The handler is removed as well as the timer stopped, so an Init after Close does not
            // subscribe it twice.
            timer.Stop();
            timer.Elapsed -= new ElapsedEventHandler(OnTimedEvent);
            _itemNodes.Clear();
            _sidePanelPlugins.Clear();
            _viewItemPlugin.Clear();
            _optionsDialogPlugins.Clear();
            _viewItemToolbarPlugins.Clear();
        }

        public override List<string> PluginDefinedMessageIds
        {
            get { return _messageIdStrings; }
        }

        /// <summary>
        /// Gets a list of SecurityActions that this plugin provides for setting role specific access rights.
        /// </summary>
        /// <value>The list of SecurityActions provided by the plugin.</value>
        /// <remarks>By overriding this property a plugin can provide specific SecurityActions that an administrator can use through the Role configuration, to
        /// enable/disable access to specific plugin features, on a per-role basis.</remarks>
        public override List<SecurityAction> SecurityActions
        {
            get { return _securityActions; }
            // Assignments are deliberately ignored; the list is fixed by this class.
            set { }
        }

        #region PluginDefinition Members

        /// <summary>
        /// Gets the GUID that uniquely identifies this plugin.
        /// </summary>
        /// <value>The the GUID that uniquely identifies this plugin.</value>
        public override Guid Id
        {
            get { return VideoDewarpingPluginId; }
        }

        public override Guid SharedNodeId
        {
            get { return Telvonex.OptimizerCommon.Definitions.TelvonexSharedNodeId; }
        }

        public override string SharedNodeName
        {
            get { return Telvonex.OptimizerCommon.Definitions.CommonTelvonexNode; }
        }

        /// <summary>
        /// Gets the name of this plugin.
        /// </summary>
        /// <value>The name of the plugin.</value>
        public override string Name
        {
            get { return Assembly.GetExecutingAssembly().GetName().Name; }
        }

        /// <summary>
        /// Gets the name of the manufacturer of this plugin.
        /// </summary>
        /// <value>The plugins manufacturer.</value>
        public override string Manufacturer
        {
            get { return "Example Imaging Ltd"; }
        }

        /// <summary>
        /// Gets the version number of this plugin.
        /// </summary>
        /// <value>The version number of this plugin.</value>
        public override string VersionString
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// Gets the icon that represents this plugin.
        /// </summary>
        /// <value>The icon that represents this plugin.</value>
        public override Image Icon
        {
            get { return PelreTro.Properties.Resources.Optimizer_16x16; }
        }

        /// <summary>
        /// Gets the main Admin plugin tree node.
        /// </summary>
        /// <value>The main Admin plugin tree node.</value>
        /// <remarks>By overriding this property it is possible make the plugin add its own specific
        /// node in the XProtect Management Application. Normally plugins will choose to
        /// return a list containing one ItemNode node, but can also return null or a list containing
        /// multiple ItemNodes.</remarks>
        public override List<ItemNode> ItemNodes
        {
            get { return _itemNodes; }
        }

        /// <summary>
        /// Generates a user control that can be used inside XProtect, for example in XProtect Smart Client's SidePanel,	
        /// or in XProtects Management Client's ItemNodes/Workspace.
        /// </summary>
        /// <returns>A user control of specific definition.</returns>
        /// <remarks>By overriding this property it is possible for a PluginDefinition to have
        /// a graphical representation that could be added inside built in parts of the XProtect applications.</remarks>
        public override UserControl GenerateUserControl()
        {
            return null;
        }

        /// <summary>
        /// Indicates if the UserControl should be added inside a panel that fills all available space, or added without any panel overhead.
        /// </summary>
        /// <value><c>true</c> if the UserControl should be added inside a panel that fills all available space; otherwise, <c>false</c>,
        /// if the UserControl should be added in a minimum space panel.</value>
        /// <remarks>Setting the property before returning the available object of the PluginDefinition controls if the UserControl supports being
        /// expanded to fill the entire panel where it is added, or is to remain at it's own defined size.
        /// This property applies both to SidePanel and the ApplicationOptions dialog box.</remarks>
        public override bool UserControlFillEntirePanel
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates whether this plugin is to be included in camera exports. If set to <c>true</c> this
        /// plugin will be included in Syntethic Smart Client exports.
        /// </summary>
        /// <value><c>true</c> if the plugin is to be included in camera exports; otherwise, <c>false</c>.</value>
        public override bool IncludeInExport
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a list of ViewItemPlugins that this PluginDefinition provides to XProtect Smart Client.
        /// </summary>
        /// <value>The list of view item plugins.</value>
        /// <remarks>By overriding this property it is possible for a PluginDefinition in XProtect application
        /// to represent user controls that work in XProtect Smart Client. The returned list of ViewItemPlugins
        /// would normally be a dynamically composed list, based on the server configuration.
        /// 
        /// Specifically this could be graphical controls to display live or recorded pictures contained in the plugin,
        /// with an interaction model that follows the standards of the Smart Client and enabling access to the plugins content
        /// in Smart Wall or to share video content as an export.</remarks>
        public override List<ViewItemPlugin> ViewItemPlugins
        {
            get { return _viewItemPlugin; }
        }

        /// <summary>
        /// Gets a list of ViewItemPlugins that this PluginDefinition provides to XProtect Smart Client.
        /// </summary>
        /// <value>The list of view item plugins.</value>
        /// <remarks>By overriding this property it is possible for a PluginDefinition in XProtect application
        /// to represent user controls that work in XProtect Smart Client. The returned list of ViewItemPlugins
        /// would normally be a dynamically composed list, based on the server configuration.
        /// 
        /// Specifically this could be graphical controls to display live or recorded pictures contained in the plugin,
        /// with an interaction model that follows the standards of the Smart Client and enabling access to the plugins content
        /// in Smart Wall or to share video content as an export.
        /// 
        /// The ViewItemToolbarPlugins returned here will be added to the toolbars of all supplied ViewItemPlugins that this PluginDefinition
        /// provides to Smart Client, when they are shown in the ViewItem part of Smart Client.</remarks>
        public override List<ViewItemToolbarPlugin> ViewItemToolbarPlugins
        {
            get { return _viewItemToolbarPlugins; }
        }

        /// <summary>
        /// Gets a list of OptionsDialogPlugins that this PluginDefinition provides to XProtect Smart Client.
        /// </summary>
        /// <value>The list of options dialpog plugins.</value>
        /// <remarks>By overriding this property it is possible for a PluginDefinition in the XProtect applications
        /// to add configuration possibilities to the XProtect Smart Clients Settings dialog,
        /// for instance by providing one or more UserControls for user configuration.
        /// 
        /// The returned list of OptionsDialogPlugins would normally be a dynamically composed list, based on the server configuration.</remarks>
        public override List<OptionsDialogPlugin> OptionsDialogPlugins
        {
            get { return _optionsDialogPlugins; }
        }

        /// <summary>
        /// Gets a list of SidePanelPlugins that this PluginDefinition provides to XProtect Smart Client.
        /// </summary>
        /// <value>The list of SidePanelPlugin. By returning null no SidePanelPlugins will be added.</value>
        public override List<SidePanelPlugin> SidePanelPlugins
        {
            get { return _sidePanelPlugins; }
        }

        public override ExportManager GenerateExportManager(ExportParameters exportParameters)
        {
            return new DewarpExportManager(exportParameters);
        }
        #endregion

        #region Util
        /// <summary>
        /// Returns one entry per graphics card from a semicolon separated list. For example "A;B"
        /// gives PrimaryGraphicsCard=A and AdditionalGraphicsCard#1=B. On failure it returns
        /// whatever was collected before the error.
        /// </summary>
        private IDictionary<string, string> GetHardwareProperties()
        {
            var properties = new Dictionary<string, string>();

            try
            {
                var cards = DisplayAdapterInformation.GetGraphicsCard().Split(new char[] { ';' });
                for (var i = 0; i < cards.Length; i++)
                {
                    if (i == 0)
                        properties.Add("PrimaryGraphicsCard", cards[0]);
                    else
                        properties.Add(string.Format("AdditionalGraphicsCard#{0}", i), cards[i]);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Error List Graphics Cards", ex);
            }

            return properties;
        }
        #endregion
    }

}
