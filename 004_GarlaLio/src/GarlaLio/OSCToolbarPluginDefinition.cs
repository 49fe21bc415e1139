/*
 * Registers a plug-in with the VideoOS platform, and its Init decides which parts that plug-in
 * offers. In offline mode Init stops at once. Otherwise it starts logging and usage tracking, logs
 * the active feature flags and role settings, and creates the update checker. It then fills the
 * plug-in lists by environment: the Smart Client gets a settings panel, toolbar plug-ins and a
 * view item, while the Administrator gets item nodes and may get a role created on the server. The
 * platform reads those lists through the overridden properties, and Close disposes the update
 * checker and empties them. Most failures are caught and then logged or tracked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.RoleSettings;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using GarlaLio.CamDry;
using GarlaLio.Client;
using GarlaLio.MicrophoneView;
using GarlaLio.Options;
using GarlaLio.UpdateNotification;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Client;
using VideoOS.Platform.Util;

using FeatureFlags = Telvonex.OptimizerCommon.FeatureFlags;


namespace GarlaLio
{
    public sealed class OSCToolbarPluginDefinition : PluginDefinition, IDisposable
    {
        /// <summary>
        /// SetupOptimizerRole looks up the role by this name and creates it if it is absent.
        /// </summary>
        [Localizable(false)]
        public static readonly string OptimzerRoleName = "TelvonexOptimizer";
        [Localizable(false)]
        public static readonly string CustomFeatureGroupId = "{6F477E8B-2A3F-44CD-8E85-78DFB986AA4B}";

        [Localizable(false)]
        private readonly string optimizerNodeName = "TELVONEX Optimizer";
        /// <summary>
        /// Created in Init. Close disposes it and sets it to null, so a later Dispose does nothing.
        /// Dispose also accepts null, for when creation failed or was skipped.
        /// </summary>
        private UpdateChecker updateChecker;

        /// <summary>
        /// These four lists reach the platform through the overridden properties. Init fills them
        /// once, according to the environment, and Close clears them, so they stay empty in offline
        /// mode and for other environment types.
        /// </summary>
        private List<ViewItemToolbarPlugin> viewItemToolbarPlugins = new List<ViewItemToolbarPlugin>();
        private List<ViewItemPlugin> viewItemPlugins = new List<ViewItemPlugin>();
        private Collection<SettingsPanelPlugin> settingsPanelPlugins = new Collection<SettingsPanelPlugin>();
        private List<ItemNode> adminItemNodes = new List<ItemNode>();


        /// <summary>
        /// Each read returns a new Guid, always with the same value.
        /// </summary>
        public static Guid OptimizerSettingsPanelPluginId => new Guid("067A61B0-5CC6-4B91-9769-A51130AEF223");

        [Localizable(false)]
        public override string Name => "TELVONEX On-Screen Controls Plugin";

        public override Guid Id => new Guid("754BEFB3-82F3-4F26-80DF-A385D07380BA");
        public override Guid SharedNodeId => Definitions.TelvonexSharedNodeId;
        public override string SharedNodeName => Definitions.CommonTelvonexNode;
        /// <summary>
        /// Evaluated on every read, so the icon follows whichever theme is active at that moment.
        /// </summary>
        public override Image Icon => (ClientControl.Instance.Theme.ThemeType == global::VideoOS.Platform.Client.ThemeType.Dark)
            ? Properties.Resources.CameraFeaturesDark_16x16 : Properties.Resources.CameraFeatures_16x16;
        public override string Manufacturer => "Telvonex Communications AB";

        public override List<ItemNode> ItemNodes => adminItemNodes;
        public override string VersionString => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public override List<ViewItemToolbarPlugin> ViewItemToolbarPlugins => viewItemToolbarPlugins;
        public override List<ViewItemPlugin> ViewItemPlugins => viewItemPlugins;
        public override Collection<SettingsPanelPlugin> SettingsPanelPlugins => settingsPanelPlugins;
        public override AdminPlacementHint AdminPlacementHint => AdminPlacementHint.Top;


        /// <summary>
        /// Only the update checker needs disposing here; Close empties the plug-in lists.
        /// </summary>
        public void Dispose()
        {
            updateChecker?.Dispose();
        }


        public override void Init()
        {
            // If any step throws, this try skips all the steps after it and tracks the exception
            // as an initialization error.
            try
            {
                // In offline mode nothing is initialised, not even logging, and every plug-in list
                // stays empty.
                if (EnvironmentManager.Instance.SmartClientInOfflineMode)
                {
                    return;
                }

                // Logging is set up first because every later step writes to Log, including the
                // tracking failure path below.
                Log.Init(new OptimizerLogger(false));
                // A tracking failure is only logged, so the plug-ins are still set up when
                // tracking cannot start.
                try
                {
                    // This call must come first: it replaces Tracker.Instance, which the next two
                    // calls use.
                    Tracker.Init("OSC");
                    TrackDataCollectionOption();
                    Tracker.Instance.TrackEvent("Session started", GetSystemInfo());
                }
                catch (Exception e)
                {
                    Log.Error("Failed to init application tracking", e);
                }

                LogFeatureFlags();
                LogRoleSettings();
                InitUpdateChecker();

                // Environments other than Smart Client and Administrator get no plug-ins.
                if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient)
                {
                    InitSmartClientPlugins();
                }
                else if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Administrator)
                {
                    InitAdministratorPlugins();

                    // An exception from this support check reaches the outer catch, which skips
                    // role setup but keeps the admin nodes already added.
                    if (IsOptimizerRoleSupported())
                    {
                        SetupOptimizerRole();
                    }
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Initialization Error", e);
            }
        }

        /// <summary>
        /// Disposes and drops the update checker, then empties the lists so the platform sees no
        /// plug-ins after closing.
        /// </summary>
        public override void Close()
        {
            if (updateChecker != null)
            {
                updateChecker.Dispose();
                updateChecker = null;
            }


            viewItemToolbarPlugins?.Clear();
            viewItemPlugins?.Clear();
            settingsPanelPlugins?.Clear();
            adminItemNodes?.Clear();
        }

        /// <summary>
        /// No top-level user control is supplied.
        /// </summary>
        public override UserControl GenerateUserControl()
        {
            return null;
        }


        /// <summary>
        /// Toolbar plugins and options panels for SmartClient.
        /// </summary>
        private void InitSmartClientPlugins()
        {
            // Any exception other than the settings panel's TypeLoadException ends up here and
            // skips every plug-in not yet added.
            try
            {
                try
                {
                    AddSettingsPanelPlugin();
                }
                catch (TypeLoadException e)
                {
                    // The settings panel is WPF: where WPF cannot load, the other plug-ins are
                    // still added.
                    Log.Error("Settings panel not available", e);
                }

                // The camera control toolbar plug-in is added only when the role permission allows
                // that feature.
                if (new RolePermissionService().IsFeatureEnabled(Features.OperatorControlsPtzCtrlFeatures))
                {
                    viewItemToolbarPlugins.Add(new CamDryPlugin());
                }

                // Requires both server and client at 2017 R3 or newer, plus a C-code license.
                // IsCCode answers true when its check fails, so an error there does not hide the
                // plug-in.
                if (XProtectVersionService.IsSameOrNewerServerVersion(XProtectVersions.Version2017R3) &&
                    XProtectVersionService.IsSameOrNewerClientVersion(XProtectVersions.Version2017R3) &&
                    IsCCode())
                {
                    // The admin check runs only here, and its result is fixed into the toolbar
                    // plug-in when that plug-in is created.
                    var isAdmin = IsAdmin();
                    Log.Info("Is administrator: {0}", isAdmin);
                    Tracker.Instance.SetProperty("IsAdmin", isAdmin.ToString());

                    viewItemToolbarPlugins.Add(new OSCToolbarPlugin(isAdmin));
                }

                // The microphone view item depends on the client version alone.
                if (XProtectVersionService.IsSameOrNewerClientVersion(XProtectVersions.Version2020R2))
                {
                    viewItemPlugins.Add(new MicrophoneViewItemPlugin());
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e, "Failed to init SmartClient plugins");
            }
        }

        /// <summary>
        /// The construction sits in its own method so that a TypeLoadException surfaces when this
        /// method is compiled on its call. That lets the caller's try catch it, instead of the
        /// exception being raised before InitSmartClientPlugins runs at all.
        /// </summary>
        private void AddSettingsPanelPlugin()
        {
            settingsPanelPlugins.Add(new OptimizerSettingsPanelPlugin());
        }

        /// <summary>
        /// Node in Administrator for managing Optimizer settings.
        /// </summary>
        private void InitAdministratorPlugins()
        {
            // Both nodes use fixed Ids, an empty parent Id and one allowed item. A failure while
            // building the first node skips the second.
            try
            {
                adminItemNodes.Add(new ItemNode(
                    new Guid("3CCDE730-7D9C-4662-9C1D-A2F1E176F353"),
                    Guid.Empty,
                    optimizerNodeName,
                    GetOptimizerNodeIcon(),
                    optimizerNodeName,
                    GetOptimizerNodeIcon(),
                    Category.Properties,
                    false,
                    ItemsAllowed.One,
                    new OptimizerOptionsItemManager()));

                // The management node is added only while the OscManager flag is on.
                if (FeatureFlags.OscManager)
                {
                    adminItemNodes.Add(new ItemNode(new Guid("5B0E3C1A-8F2D-4E6B-9C47-2D81A6F0B3E9"), Guid.Empty,
                        Properties.Resources.OperatorControlsManagement, GetOptimizerNodeIcon(),
                        Properties.Resources.OperatorControlsManagement, GetOptimizerNodeIcon(),
                        Category.Properties, false, ItemsAllowed.One, new GarlaLio.Manager.OscManager()));
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e, "Failed to init Administrator plugins");
            }
        }

        /// <summary>
        /// Shows the update icon when a later version is known. When CurrentVersion is null, the
        /// plain icon is used.
        /// </summary>
        private Image GetOptimizerNodeIcon()
        {
            if (Settings.CurrentVersion != null && Settings.LastestVersion > Settings.CurrentVersion)
            {
                return Properties.Resources.OptimizerUpdate_16x16;
            }

            return Telvonex.OptimizerCommon.Properties.Resources.Optimizer_16x16;
        }

        [Localizable(false)]
        private void SetupOptimizerRole()
        {
            try
            {
                IUserConfigurationService userService = new UserConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
                // When the service is unsupported, this returns without an error, the same way
                // IsAdmin does.
                if (!userService.IsSupported)
                {
                    Log.Info("TelvonexOptimizer role is not supported on this version of the program.");
                    return;
                }

                ConfigurationItem role = userService.GetRole(OptimzerRoleName);
                if (role == null)
                {
                    string description = Properties.Resources.OptimizerRoleDescription;

                    role = userService.CreateRole(OptimzerRoleName, description);
                    // The role already exists before its permissions are set. An exception
                    // rethrown from ApplyOptimizerRoleSettings lands in one of the catches below.
                    ApplyOptimizerRoleSettings(role, userService);
                    Log.Info("Created {0} role", OptimzerRoleName);
                }
            }
            catch (TimeoutException e)
            {
                Log.Error("Role creation failed due to timeout", e);
            }
            catch (TypeLoadException e)
            {
                // A failure to load SpnFactory is only logged as a sign of an old client. Other
                // type names are tracked together with the product.
                if (e.TypeName == "VideoOS.Platform.Util.SpnFactory")
                {
                    Log.Error("Role creation failed: Failed to load VideoOS.Platform.Util.SpnFactory. Client most likely too old (" + EnvironmentManager.Instance.EnvironmentProduct + ").");
                }
                else
                {
                    Tracker.Instance.TrackError("Role Creation Error (Type Load)", e, "Type: " + e.TypeName + " on " + EnvironmentManager.Instance.EnvironmentProduct);
                }
            }
            catch (FaultException<VideoOS.ConfigurationAPI.ConfigurationFaultException.UnauthorizedAccessFault> e)
            {
                Log.Error("Unsufficient priveleges to create TelvonexOptimizer role: " + e.Message);
            }
            catch (CommunicationException e)
            {
                Log.Error("Could not create role due to server communication error: " + e.Message);
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Role Creation Error", e);
            }
        }

        /// <summary>
        /// Grants two permissions. If either call throws, products at "11.3a" or above rethrow to
        /// SetupOptimizerRole, while older ones only warn. The check is a string comparison: "11.2"
        /// sorts before "11.3a" and warns, and "12.1" sorts after it and rethrows. If the first
        /// call fails, the second permission is not set.
        /// </summary>
        private void ApplyOptimizerRoleSettings(
            ConfigurationItem role,
            IUserConfigurationService userConfigurationService)
        {
            try
            {
                userConfigurationService.SetPermission(role, "Cameras", "AUX_COMMANDS", true);
                userConfigurationService.SetPermission(role, "Hardware", "HARDWARECOMMAND", true);
            }
            catch (Exception)
            {
                if (SystemInfoHelper.GetProductVersion().CompareTo("11.3a") >= 0)
                {
                    throw;
                }

                Log.Warn("HARDWARECOMMAND is not supported on older platforms (<11.3a). Current version: " + SystemInfoHelper.GetProductVersion());
            }
        }

        /// <summary>
        /// On failure updateChecker stays null, which both Dispose and Close accept.
        /// </summary>
        private void InitUpdateChecker()
        {
            try
            {
                updateChecker = new UpdateChecker();
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Init Update Checker", e);
            }
        }

        [Localizable(false)]
        private IDictionary<string, string> GetSystemInfo()
        {
            var info = new Dictionary<string, string>();
            try
            {
                if (EnvironmentManager.Instance == null)
                {
                    Tracker.Instance.TrackError("EnvironmentManager Is Null");
                    return info;
                }

                info.Add("Environment", EnvironmentManager.Instance.EnvironmentType.ToString());
                info.Add("Product", EnvironmentManager.Instance.EnvironmentProduct);
                info.Add("Language", System.Threading.Thread.CurrentThread.CurrentUICulture.EnglishName);
                info.Add("Is64BitProcess", System.Environment.Is64BitProcess.ToString());

                // A product name containing "Enterprise" is reported as Enterprise without asking
                // the helper. On the other path, an Unknown server type is left out.
                if (EnvironmentManager.Instance.EnvironmentProduct.Contains("Enterprise"))
                {
                    info.Add("ServerType", ServerType.Enterprise.ToString());
                }
                else
                {
                    ServerType serverType = SystemInfoHelper.GetServerType();
                    if (serverType != ServerType.Unknown)
                    {
                        info.Add("ServerType", serverType.ToString());
                    }
                }

                string productVersion = SystemInfoHelper.GetProductVersion();
                if (!string.IsNullOrEmpty(productVersion))
                {
                    info.Add("ProductVersion", productVersion);
                }

                info.Add("XProtectUserId2", new XProtectUserService().GetUserId());
                // The Windows and site ids are hashed before they are added, and the site id may
                // be null.
                info.Add("WindowsUserId3", GetWindowsUserId());
                info.Add("SiteId", GetSiteId());
                if (EnvironmentManager.Instance.ApplicationLoggedOn)
                {
                    info.Add("RoleSettings", new RoleSettingService().Load().EnableRoleSettings.ToString());
                }
            }
            catch (CommunicationMIPException e)
            {
                Log.Error("Failed to get system info. " + e.Message);
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Get System Info Error", e);
            }

            return info;
        }

        private string GetSiteId()
        {
            // Uses the ObjectId of the first system-defined item. Returns null if the
            // configuration, the item list, the item or its id is missing; otherwise returns the
            // hashed id.
            var item = Configuration.Instance?.GetItems(ItemHierarchy.SystemDefined)?.FirstOrDefault();
            if (item?.FQID?.ObjectId is null)
            {
                return null;
            }

            return HashUtil.GetHashedId(item.FQID.ObjectId.ToString());
        }

        [Localizable(false)]
        private string GetWindowsUserId()
        {
            try
            {
                // Appends a fixed suffix to the current user's SID before hashing, so the returned
                // value is a hash rather than the SID. On failure the method returns an empty
                // string.
                var sid = System.Security.Principal.WindowsIdentity.GetCurrent().User.ToString() + "PodracersBeställaLunch";
                return HashUtil.GetHashedId(sid);
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Get Windows User Id Failed", e);
            }

            return string.Empty;
        }

        [Localizable(false)]
        private bool IsAdmin()
        {
            try
            {
                IUserConfigurationService userService = new UserConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
                if (!userService.IsSupported)
                {
                    Log.Warn("Cannot check if administrator on this version of the program.");
                    return false;
                }

                return userService.IsAdmin();
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Error Admin Check", e);
            }

            return false;
        }

        /// <summary>
        /// Does anything only until the choice has been recorded once. Tracking is forced on so the
        /// two option events are sent whatever the user chose. The finally block then marks the
        /// choice as made and sets tracking to the usage setting, even if sending throws; the
        /// exception then continues to Init's tracking catch.
        /// </summary>
        private void TrackDataCollectionOption()
        {
            if (!Settings.IsDataCollectionSelectionMade)
            {
                try
                {
                    TrackerFactory.Enabled = true;
                    Tracker.Instance.TrackEvent("Usage Data Option", "Enable", Settings.UsageDataCollectionEnabled.ToString());
                    Tracker.Instance.TrackEvent("Device Data Option", "Enable", Settings.DeviceDataCollectionEnabled.ToString());
                }
                finally
                {
                    Settings.IsDataCollectionSelectionMade = true;
                    TrackerFactory.Enabled = Settings.UsageDataCollectionEnabled;
                }
            }
        }

        /// <summary>
        /// An exception is tracked and then treated as a C-code license.
        /// </summary>
        private bool IsCCode()
        {
            try
            {
                return XProtectVersionService.IsCCode();
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Determine C-code License Failed", e, "Product: " + EnvironmentManager.Instance.EnvironmentProduct);
                return true;
            }
        }

        /// <summary>
        /// Without a logon it logs only "N/A". Otherwise it logs one line per regular and permanent
        /// feature, with that feature's enabled state.
        /// </summary>
        private void LogRoleSettings()
        {
            try
            {
                if (!EnvironmentManager.Instance.ApplicationLoggedOn)
                {
                    Log.Info("Role settings: N/A");
                    return;
                }

                IRolePermissionService rolePermissionService = new RolePermissionService();
                Log.Info("Role settings:");
                foreach (var feature in Features.GetFeatures().Concat(Features.GetPermanentFeatures()))
                {
                    Log.Info($"\t{feature.Text}: {rolePermissionService.IsFeatureEnabled(feature)}");
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Role settings Logging Failed", e);
            }
        }

        /// <summary>
        /// Reads each public bool property of FeatureFlags by reflection, with a null target, and
        /// logs only the flags set to true.
        /// </summary>
        private void LogFeatureFlags()
        {
            try
            {
                Log.Info("Feature flags:");
                var flags = typeof(FeatureFlags).GetProperties()
                    .Where(p => p.PropertyType == typeof(bool));

                foreach (PropertyInfo flag in flags)
                {
                    if ((bool)flag.GetValue(null))
                    {
                        Log.Info("\tActive flag: " + flag.Name);
                    }
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Feature Flag Logging Failed", e);
            }
        }

        /// <summary>
        /// A Mobile server type is enough on its own. Otherwise the method needs a C-code license
        /// and a server at 2019 R1 or newer. It calls the version service directly, not the IsCCode
        /// wrapper above, so an exception here reaches Init's outer catch.
        /// </summary>
        private bool IsOptimizerRoleSupported()
        {
            if (SystemInfoHelper.GetServerType() == ServerType.Mobile)
            {
                return true;
            }

            if (XProtectVersionService.IsCCode() && XProtectVersionService.IsSameOrNewerServerVersion(XProtectVersions.Version2019R1))
            {
                return true;
            }

            return false;
        }
    }
}
