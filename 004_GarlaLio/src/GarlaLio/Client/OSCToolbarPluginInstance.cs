/*
 * Adds a camera-features button to a view item's toolbar and fills its drop-down menu with the
 * features the associated camera reports. Init resolves the camera on a worker thread, decides
 * through the hardware configuration service (or later through param.cgi) whether it is a
 * supported device, and creates a device driver and an OscEngine. The camera is queried at most
 * once per instance: when live video starts in small layouts, otherwise on the first click. Each
 * query result sets a support flag, and UpdateContextMenu rebuilds the whole menu from those flags
 * on the UI thread. Image viewers reported by the client are matched to the camera by object id
 * and handed to the engine and the autotracking overlay.
 */
namespace GarlaLio.Client
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Telvonex.ApplicationTracking;
    using Telvonex.LoggerRegistryConfig;
    using Telvonex.Osc;
    using Telvonex.OptimizerCommon;
    using Telvonex.OptimizerCommon.Administration;
    using Telvonex.OptimizerCommon.DriverCommands;
    using Telvonex.OptimizerCommon.Network;
    using Telvonex.OptimizerCommon.RoleSettings;
    using Telvonex.OptimizerCommon.SystemControl.Communication;
    using Telvonex.OptimizerCommon.Tracking;
    using Telvonex.OptimizerCommon.UI.Elements;
    using Telvonex.OptimizerCommon.UI.Util;
    using Telvonex.OptimizerCommon.Util;
    using Telvonex.OptimizerCommon.Vapix;
    using Telvonex.OptimizerCommon.Vapix.ApiDiscovery;
    using Telvonex.OptimizerCommon.Vapix.PackageManagement;
    using Telvonex.OptimizerCommon.Vapix.PtzAutotracking;
    using GarlaLio.Forms;
    using GarlaLio.Ptz;
    using GarlaLio.PtzAutotracking;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using VideoOS.Platform;
    using VideoOS.Platform.Client;
    using VideoOS.Platform.Messaging;
    using Message = VideoOS.Platform.Messaging.Message;

    /// <summary>
    /// One instance serves one view item in one window; isAdmin is only forwarded to the engine
    /// when it builds its part of the menu.
    /// </summary>
    [Localizable(false)]
    internal class OSCToolbarPluginInstance : ViewItemToolbarPluginInstance, IDisposable
    {
        /// <summary>
        /// Layouts with more view items than this delay the camera queries until the button is
        /// clicked. For example, a 3x3 layout has 9 items, and 9 &gt; 6, so it waits for a click; a
        /// 2x2 layout (4 items) queries as soon as live video starts.
        /// </summary>
        private const int MaxLayoutSizeForDirectLoad = 6;
        /// <summary>
        /// Cancelled in Close to stop the one-time feature queries, and disposed in Dispose;
        /// user-triggered commands such as toggle, washer and focus pass no token from here.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        private ITracker tracker;
        /// <summary>
        /// Stays null until QueryCameraInfoAsync creates it for a supported or unconfirmed device;
        /// every camera request in this class goes through it.
        /// </summary>
        private IDeviceDriver deviceDriver;

        private TemperatureDisplay temperatureDisplay;
        /// <summary>
        /// Image viewer that shows this view item's camera; set by NewImageViewerControlHandler,
        /// cleared in Close, and passed to the engine, the overlay manager and the temperature
        /// display.
        /// </summary>
        private ImageViewerAddOn associatedImageViewerAddOn;

        // Local PTZ preset module
        private PtzPresetMenuService ptzPresetMenuService;

        // Local PTZ autotracking module
        private PtzAutotrackingOverlayManager ptzAutotrackingOverlayManager;

        /// <summary>
        /// Non-null only after TelvonexDeviceDetected succeeded; while it is null,
        /// UpdateContextMenu keeps the button hidden.
        /// </summary>
        private OscEngine oscEngine;
        private InfoDisplay infoDisplay;
        private Item viewItemInstance;
        private Item window;
        /// <summary>
        /// Number of view items in the window's layout, or null when it could not be read;
        /// IsUsingDelayLoad treats null like a large layout.
        /// </summary>
        private int? layoutSize;
        /// <summary>
        /// Assigned on a worker thread in QueryCameraInfoAsync; until then
        /// NewImageViewerControlHandler only buffers viewers.
        /// </summary>
        private Item currentCameraItem; // can be null
        /// <summary>
        /// Handles returned by RegisterReceiver, kept so RemoveApplicationEventListeners can
        /// unregister exactly these three receivers.
        /// </summary>
        private object themeChangedReceiver;
        private object workSpaceChangedRecveiver;
        private object dewarpStartedReceiver;

        private ContextMenuStrip contextMenu;
        private bool isAdmin;
        private bool ptzPresetSupport;
        private bool packageManagerSupport;
        private bool ptzManualFocusSupport;
        private bool ptzAutoFocusSupport;
        private bool remoteFocusSupport;
        private bool temperatureDetectionSupport;
        /// <summary>
        /// Starts as true, is set again in Init and on every workspace change; outside live the
        /// button is hidden whatever the camera supports.
        /// </summary>
        private bool isInLive = true;
        /// <summary>
        /// Filled by the client's image-viewer event and enumerated on the worker thread in
        /// QueryCameraInfoAsync, so a concurrent collection is used; entries are never removed.
        /// </summary>
        private ConcurrentBag<ImageViewerAddOn> reportedImageViewers = new ConcurrentBag<ImageViewerAddOn>();
        private bool washerSupport;
        private bool compassSupport;
        private bool compassActive;
        /// <summary>
        /// Set together with remoteFocusSupport by QueryNewOpticsApiAsync; makes
        /// BeginAutofocusAsync use the JSON opticscontrol.cgi request instead of the
        /// opticssetup.cgi GET.
        /// </summary>
        private bool useNewOpticsControlApi;
        private bool isTelvonexDevice;
        /// <summary>
        /// Becomes true once a driver exists and is cleared on the first SendQueryCameraInfoAsync,
        /// which makes the queries run once; it also selects the placeholder text, "loading" while
        /// true and "no controls" after.
        /// </summary>
        private bool sendQueryCommands;
        /// <summary>
        /// True when the hardware configuration lookup threw; the brand value from param.cgi then
        /// decides, and delayed loading is turned off.
        /// </summary>
        private bool driverCommandsCheckIfTelvonexDevice;
        /// <summary>
        /// When true, the camera's Channel property is ignored: presets use channel 1 and autofocus
        /// sends no source and optics id "0".
        /// </summary>
        private bool isInterconnectedDevice = false;
        private IHardwareConfigurationService hardwareConfigService;

        /// <summary>
        /// Builds the themed, initially hidden context menu; failures are tracked instead of
        /// thrown, so the instance is still created.
        /// </summary>
        public OSCToolbarPluginInstance(bool isAdmin)
        {
            this.isAdmin = isAdmin;

            this.tracker = Tracker.Instance.CopyMe();
            this.hardwareConfigService = new HardwareConfigurationServiceEx();

            try
            {
                this.contextMenu = new ContextMenuStrip();
                this.contextMenu.Renderer = ThemeToolStripRenderer.Create();
                this.contextMenu.ShowCheckMargin = false;
                this.contextMenu.ShowImageMargin = false;
                this.LoadIcon();

                // Hidden by default until controls are available
                this.Visible = false;
            }
            catch (Exception e)
            {
                this.tracker.TrackException(e);
            }
        }

        /// <summary>
        /// Releases the overlay manager, closes the menu and any open dialogs, disposes the engine
        /// and finally the token source; Close may already have disposed and nulled the overlay
        /// manager.
        /// </summary>
        public void Dispose()
        {
            if (this.ptzAutotrackingOverlayManager != null)
            {
                this.ptzAutotrackingOverlayManager.Dispose();
            }

            if (this.contextMenu != null)
            {
                this.contextMenu.Close();
            }

            if (this.infoDisplay != null)
            {
                this.infoDisplay.Close();
            }

            if (this.temperatureDisplay != null)
            {
                this.temperatureDisplay.Close();
            }

            if (this.oscEngine != null)
            {
                this.oscEngine.Dispose();
            }

            this.cancellationTokenSource.Dispose();
        }

        /// <summary>
        /// Records live state, registers listeners, skips view items that cannot show a camera,
        /// captures the layout size and then starts the camera lookup in the background.
        /// </summary>
        public override void Init(Item viewItemInstance, Item window)
        {
            try
            {
                // Subscribed before the camera is known so viewers created meanwhile are buffered
                // in reportedImageViewers rather than lost.
                ClientControl.Instance.NewImageViewerControlEvent += this.NewImageViewerControlHandler;

                this.isInLive = WindowHelper.IsLiveWorkSpace(window);

                this.SetUpApplicationEventListeners();

                this.viewItemInstance = viewItemInstance;
                this.window = window;

                this.Title = Properties.Resources.CameraFeatures;
                this.Tooltip = Properties.Resources.ClickToUseFeaturesOnThisCamera;

                // Skip view items that cannot show a camera and
                // remember the size of the layout
                var viewItemId = WindowHelper.GetViewItemId(viewItemInstance, window);
                // Each listed built-in id is a view item without a camera (empty, carousel, HTML,
                // map, hotspot, matrix, system monitor), as is an empty id.
                if (viewItemId == Guid.Empty ||
                    viewItemId == ViewAndLayoutItem.EmptyBuiltinId ||
                    viewItemId == ViewAndLayoutItem.CarrouselBuiltinId ||
                    viewItemId == ViewAndLayoutItem.HTMLBuiltinId ||
                    viewItemId == ViewAndLayoutItem.MapBuiltinId ||
                    viewItemId == ViewAndLayoutItem.HotspotBuiltinId ||
                    viewItemId == ViewAndLayoutItem.MatrixBuiltinId ||
                    viewItemId == ViewAndLayoutItem.SystemMonitorBuiltinId
                    )
                {
                    // Leaving here skips QueryCameraInfoAsync entirely, so no driver or engine is
                    // created and the button stays hidden; the listeners stay registered until
                    // Close.
                    return;
                }

                // Uses the first child of the window as its layout; the result is null when that
                // child is not a ViewAndLayoutItem or has no layout, and delayed loading then
                // applies.
                this.layoutSize = (window
                    .GetChildren()
                    .FirstOrDefault() as ViewAndLayoutItem)?
                    .Layout?
                    .Length;
            }
            catch (Exception e)
            {
                this.tracker.TrackException(e);
            }

            // Outside the try so the lookup is still attempted when part of the setup threw; Track
            // observes the task's faults.
            this.QueryCameraInfoAsync().Track(this.tracker, "Query camera info");
        }

        [Localizable(false)]
        private Task QueryCameraInfoAsync()
        {
            return Task.Run(() =>
            {
                this.currentCameraItem = WindowHelper.GetAssociatedCamera(this.viewItemInstance, this.window);
                // No camera or no identity: nothing else happens and the button stays hidden.
                if (this.currentCameraItem?.FQID == null)
                {
                    return;
                }

                // Viewers that arrived before currentCameraItem was set are offered again now that
                // they can be matched by object id.
                foreach (var imageViewerAddOn in this.reportedImageViewers)
                {
                    this.NewImageViewerControlHandler(imageViewerAddOn);
                }

                // Without a logged-on session no driver or engine is created.
                if (!EnvironmentManager.Instance.ApplicationLoggedOn)
                {
                    return;
                }

                // Initialised beforehand so the out values have defaults if IsTelvonexDevice
                // throws before assigning them.
                bool isInterconnectedDevice = false;
                var productLineName = string.Empty;
                var productCode = default(int);
                try
                {
                    // IsTelvonexDevice can throw for device kinds it cannot resolve; any failure other
                    // than a null reference falls back to asking the camera itself for its brand
                    // in QueryCameraParametersAsync.
                    this.isTelvonexDevice = this.hardwareConfigService.IsTelvonexDevice(
                        this.currentCameraItem.FQID,
                        out productLineName,
                        out productCode,
                        out isInterconnectedDevice);
                }
                catch (NullReferenceException e)
                {
                    // In this branch neither isTelvonexDevice nor the fallback flag is set, so no
                    // driver is created and the camera is treated as unsupported; only the error
                    // is recorded.
                    var msgDebug = "DeviceName: " + this.currentCameraItem.Name + ", DeviceKind: " + this.currentCameraItem.FQID.ToString();
                    Tracker.Instance.TrackError("IsTelvonexDevice NullReference", e, msgDebug);
                }
                catch (Exception)
                {
                    this.driverCommandsCheckIfTelvonexDevice = true;
                }

                // Copied into the field after the call so presets, autofocus and the engine all
                // see the interconnected value.
                this.isInterconnectedDevice = isInterconnectedDevice;
                if (this.isTelvonexDevice || this.driverCommandsCheckIfTelvonexDevice)
                {
                    // A driver is created for both the confirmed and the unconfirmed case;
                    // sendQueryCommands is raised only when one exists, which gates every later
                    // query.
                    this.deviceDriver = this.CreateDeviceDriver();
                    if (this.deviceDriver != null)
                    {
                        this.sendQueryCommands = true;
                    }
                }

                // Only a confirmed Telvonex device gets its engine here; in the fallback case the
                // engine is created once param.cgi reports a brand.
                if (this.isTelvonexDevice)
                {
                    this.TelvonexDeviceDetected(productLineName);
                }
            });
        }

        /// <summary>
        /// Records the model on the tracker, creates the engine with the driver and wires its
        /// events, hands over a viewer already found and rebuilds the menu. Called from the worker
        /// thread in QueryCameraInfoAsync or after the brand check in QueryCameraParametersAsync.
        /// </summary>
        private void TelvonexDeviceDetected(string modelName)
        {
            this.tracker.SetProperty("CameraModel", TrackerHelper.FindModel(modelName));

            try
            {
                this.oscEngine = new OscEngine(this.deviceDriver, this.tracker, modelName, this.isInterconnectedDevice);
                this.oscEngine.OnDescriptionUpdated += this.OscEngine_OnDescriptionUpdated;
                this.oscEngine.OnError += this.OscEngine_OnError;

                if (this.associatedImageViewerAddOn != null)
                {
                    // Covers the order where the viewer was found before the engine existed;
                    // NewImageViewerControlHandler covers the opposite order.
                    this.oscEngine.SetImageViewer(this.associatedImageViewerAddOn);
                }

                this.UpdateContextMenu();
            }
            catch (TypeLoadException)
            {
                // The engine then stays null, so UpdateContextMenu keeps the button hidden.
                Log.Debug("Driver Commands not supported");
            }
        }

        /// <summary>
        /// Runs on a button click: starts the one-time queries (a no-op after the first call),
        /// records how many features the menu holds now, then shows the menu above and to the left
        /// of the cursor.
        /// </summary>
        public override void Activate()
        {
            try
            {
                this.SendQueryCameraInfoAsync(this.cancellationTokenSource.Token).Track(this.tracker, "Query Camera Info");

                // The count reflects the menu as it is before the query just started has finished.
                var count = this.GetFeatureCount(this.contextMenu.Items);
                this.tracker.TrackEvent("Button clicked", "FeatureCount", count);

                this.contextMenu.Show(new Point(Cursor.Position.X, Cursor.Position.Y), ToolStripDropDownDirection.AboveLeft);
                this.oscEngine.NotifyFeaturesShown();
            }
            catch (Exception e)
            {
                this.tracker.TrackException(e);
            }
        }

        /// <summary>
        /// Cancels pending queries, unregisters the message receivers, disposes the overlay manager
        /// and detaches from the image viewer; the engine and dialogs are released in Dispose.
        /// </summary>
        public override void Close()
        {
            try
            {
                // Cancelling first makes in-flight queries end with OperationCanceledException,
                // which SendQueryCameraInfoAsync swallows without touching the menu.
                this.cancellationTokenSource.Cancel();
                this.RemoveApplicationEventListeners();
                this.ptzAutotrackingOverlayManager?.Dispose();
                this.ptzAutotrackingOverlayManager = null;

                ClientControl.Instance.NewImageViewerControlEvent -= this.NewImageViewerControlHandler;

                if (this.associatedImageViewerAddOn != null)
                {
                    this.associatedImageViewerAddOn.LiveStreamInformationEvent -= this.LiveStreamInformationEvent;
                    this.associatedImageViewerAddOn = null;
                }
            }
            catch (Exception e)
            {
                this.tracker.TrackException(e);
            }
        }

        /// <summary>
        /// Runs the feature queries once: param.cgi first, the remaining queries only when it
        /// returned true, then a menu rebuild. Cancellation is swallowed silently; any other error
        /// rebuilds the menu and is rethrown to the caller's Track.
        /// </summary>
        private async Task SendQueryCameraInfoAsync(CancellationToken ct)
        {
            if (!this.sendQueryCommands)
            {
                return;
            }

            // Cleared before the first await, so a click during live start returns at once; it
            // also changes the placeholder from loading to "no controls" on the next rebuild.
            this.sendQueryCommands = false;
            try
            {
                var queryCamParams = await this.QueryCameraParametersAsync(this.driverCommandsCheckIfTelvonexDevice, ct);
                if (queryCamParams)
                {
                    await this.QueryDeviceFeaturesAsync(ct);
                }

                this.UpdateContextMenu();
            }
            catch (OperationCanceledException)
            {
                // Ignored
            }
            catch
            {
                // Because sendQueryCommands is already false, this rebuild shows the "no controls"
                // placeholder instead of the loading one when nothing was found.
                this.UpdateContextMenu();
                throw;
            }
        }

        /// <summary>
        /// Order matters: the PTZ info query sets ptzAutoFocusSupport and param.cgi has already set
        /// remoteFocusSupport, and both feed the check that decides whether the newer optics API is
        /// probed.
        /// </summary>
        private async Task QueryDeviceFeaturesAsync(CancellationToken ct)
        {
            await this.QueryPtzInfoAsync(ct);

            IRolePermissionService rolePermissionService = new RolePermissionService();

            if (rolePermissionService.IsFeatureEnabled(Features.OperatorControlsRemoteFocus)
                && !this.remoteFocusSupport && !this.ptzAutoFocusSupport)
            {
                // The newer optics API is only asked when neither param.cgi reported focus support
                // nor ptz.cgi reported autofocus.
                await this.QueryNewOpticsApiAsync(ct);
            }

            if (rolePermissionService.IsFeatureEnabled(Features.OperatorControlsDynamicFeatures))
            {
                await this.oscEngine.QueryFeaturesAsync(ct);

                // If the menu is already open when the engine's features arrive, the engine is
                // told again that its features are shown.
                if (this.contextMenu.Visible)
                {
                    this.oscEngine.NotifyFeaturesShown();
                }
            }
        }

        /// <summary>
        /// The feature flag picks a direct network connection or commands routed through the
        /// platform driver; when the needed types cannot be loaded, null is returned and no queries
        /// follow.
        /// </summary>
        private IDeviceDriver CreateDeviceDriver()
        {
            try
            {
                if (FeatureFlags.DirectDeviceConnection)
                {
                    var driver = NetworkDeviceFactory.Create(this.currentCameraItem.FQID);
                    return new DeviceDriver(driver);
                }
                else
                {
                    return new DriverCommandSender(this.currentCameraItem.FQID);
                }
            }
            catch (TypeLoadException)
            {
                Log.Debug("Driver Commands not supported");
            }

            return null;
        }

        /// <summary>
        /// Compass support is offered only for an active package; the current state is read so the
        /// menu can say show or hide.
        /// </summary>
        private async Task SetupOrientationAidPTZAsync(PackageInfo compassPackage, CancellationToken ct)
        {
            if (compassPackage.State == State.Active)
            {
                this.compassSupport = true;

                this.compassActive = await this.GetOrientationAidPTZActiveAsync(ct);
                this.UpdateContextMenu();
            }
        }

        [Localizable(false)]
        private async Task ToggleOrientationAidPTZAsync()
        {
            this.compassActive = await this.GetOrientationAidPTZActiveAsync(CancellationToken.None);

            this.compassActive = !this.compassActive;

            this.tracker.TrackEvent("Show Orientation Aid PTZ: ");

            var requestPath = "local/ptzcompass/ptzcompass.cgi";
            // bool.ToString gives "True" or "False", which are not JSON literals, hence the
            // lower-casing.
            var requestQuery = "{\"apiVersion\":\"1.0\",\"context\":\"context\",\"method\":\"setCompassState\",\"params\":{\"enabled\":" + this.compassActive.ToString().ToLowerInvariant() + "}}";
            await this.deviceDriver.SendPostCommandAsync(requestPath, requestQuery);

            this.UpdateContextMenu();
        }

        [Localizable(false)]
        private async Task<bool> GetOrientationAidPTZActiveAsync(CancellationToken ct)
        {
            var requestPath = "local/ptzcompass/ptzcompass.cgi";
            var requestQuery = "{\"apiVersion\":\"1.0\",\"context\":\"context\",\"method\":\"getCompassState\"}";
            var response = await this.deviceDriver.SendPostCommandAsync(requestPath, requestQuery, ct);

            dynamic jsonRespone = JsonConvert.DeserializeObject(response);

            dynamic enabled = jsonRespone.data?.enabled;
            if (enabled != null)
            {
                return (bool)enabled.Value;
            }

            string errorMessage = jsonRespone.error.message;
            int errorCode = jsonRespone.error.code;
            throw new JsonResponseException(errorMessage, errorCode);
        }

        /// <summary>
        /// Returns null when the camera answers with a JSON error or the driver fails; cancellation
        /// still propagates.
        /// </summary>
        private async Task<IEnumerable<PackageInfo>> GetAcapPackageListAsync(CancellationToken ct)
        {
            try
            {
                var packageManager = new PackageManagementService(this.deviceDriver);
                return await packageManager.ListAsync(ct);
            }
            catch (JsonResponseException)
            {
                // Do nothing right now
            }
            catch (DeviceDriverException)
            {
                // Do nothing right now
            }

            return null;
        }

        [Localizable(false)]
        private async Task SetupAcapMenusAsync(CancellationToken ct)
        {
            var packageList = await this.GetAcapPackageListAsync(ct);
            if (packageList != null)
            {
                foreach (var package in packageList)
                {
                    if (package.Id == "ptzcompass")
                    {
                        await this.SetupOrientationAidPTZAsync(package, ct);
                    }
                }
            }
        }

        /// <summary>
        /// The overlay manager is created and its menus added even when the camera has no related
        /// metadata device; that case only logs a warning.
        /// </summary>
        private async Task SetupPtzAutotrackingAsync(AutotrackingConfiguration autotrackingConfiguration, CancellationToken ct)
        {
            var metadata = this.currentCameraItem.GetRelated().FirstOrDefault(x => x.FQID.Kind == Kind.Metadata);

            this.ptzAutotrackingOverlayManager = new PtzAutotrackingOverlayManager(this.tracker, metadata, this.window, autotrackingConfiguration);
            await this.ptzAutotrackingOverlayManager.InitAsync(ct);

            if (this.associatedImageViewerAddOn != null)
            {
                // Same ordering cover as in TelvonexDeviceDetected: a viewer found earlier is
                // passed on here.
                this.ptzAutotrackingOverlayManager.SetImageViewer(this.associatedImageViewerAddOn);
            }

            this.UpdateContextMenu();

            this.tracker.TrackEvent("PTZ Autotracking Initialized");

            if (metadata == null)
            {
                Log.Warn("PTZ autotracking: No metadata device is available for camera: (" + this.currentCameraItem.Name + ")");
            }
        }

        [Localizable(false)]
        private async Task StartWashingProcedureAsync()
        {
            this.tracker.TrackEvent("Start Washing Procedure");

            var washingPath = "telvonex-cgi/com/ptz.cgi";
            var washingQuery = "auxiliary=tt:WashingProcedure";

            await this.deviceDriver.SendGetCommandAsync(washingPath, washingQuery);
        }

        /// <summary>
        /// Path and query come from the FocusControl window; driver errors are logged and not
        /// rethrown.
        /// </summary>
        private async Task SendFocusRequestAsync(string requestPath, string requestQuery)
        {
            try
            {
                await this.deviceDriver.SendGetCommandAsync(requestPath, requestQuery);
            }
            catch (DeviceDriverException e)
            {
                Log.Error("Failed to send focus request. " + e.Message);
            }
        }

        [Localizable(false)]
        private async Task LoadPtzPresetsAsync(CancellationToken ct)
        {
            var presetService = new PtzPresetService(this.deviceDriver);
            this.ptzPresetMenuService = new PtzPresetMenuService(presetService, this.tracker);
            try
            {
                var defaultChannel = 0;
                if (!this.isInterconnectedDevice)
                {
                    // Only DeviceDriverException is caught below, so a missing or non-numeric
                    // Channel property propagates to SendQueryCameraInfoAsync.
                    defaultChannel = int.Parse(this.currentCameraItem.Properties["Channel"]);
                }

                // The request channel is the stored value plus one. Example: Channel "2" loads
                // presets for channel 3; an interconnected device always uses channel 1.
                var channel = defaultChannel + 1;
                await this.ptzPresetMenuService.LoadAsync(channel, ct);

                if (this.ptzPresetMenuService.HasPresets)
                {
                    this.UpdateContextMenu();
                }
            }
            catch (DeviceDriverException e)
            {
                Log.Error(String.Format("Failed to load PTZ presets for {0}: {1}", this.currentCameraItem.Name, e.Message));
            }
        }

        [Localizable(false)]
        private async Task QueryPtzInfoAsync(CancellationToken ct)
        {
            IRolePermissionService rolePermissionService = new RolePermissionService();

            try
            {
                if (rolePermissionService.IsFeatureEnabled(Features.OperatorControlsRemoteFocus))
                {
                    var requestPath = "telvonex-cgi/com/ptz.cgi";
                    var requestQuery = "info=1";
                    var response = await this.deviceDriver.SendGetCommandAsync(requestPath, requestQuery, ct);

                    // Multiline lets ^ match at the start of every line of the response, not only
                    // the first.
                    this.ptzManualFocusSupport = Regex.IsMatch(response, "^rfocus", RegexOptions.Multiline);
                    this.ptzAutoFocusSupport = Regex.IsMatch(response, "^autofocus", RegexOptions.Multiline);
                    if (this.ptzManualFocusSupport || this.ptzAutoFocusSupport)
                    {
                        this.UpdateContextMenu();
                    }
                }
            }
            catch (DeviceDriverException e)
            {
                Log.Error(String.Format("Failed to query PTZ info for {0}: {1}", this.currentCameraItem.Name, e.Message));
            }
        }

        [Localizable(false)]
        private async Task<bool> QueryCameraParametersAsync(bool telvonexDeviceCheck, CancellationToken ct)
        {
            string requestGroup =
                "Brand.ProdShortName" +
                ",Properties.TemperatureAlarm.TemperatureDetection" +
                ",Properties.ImageSource.OpticsSetup" +
                ",Properties.PackageManager.PackageManager" +
                ",Properties.API.PTZ.Presets.Version" +
                ",PTZ.UserAdv.U1.NozzlePosition" +
                ",Properties.PTZ.PTZ" +
                ",Properties.PTZ.DigitalPTZ";

            try
            {
                var requestPath = "telvonex-cgi/view/param.cgi";
                var requestQuery = "action=list&group=" + requestGroup;

                var response = await this.deviceDriver.SendGetCommandAsync(requestPath, requestQuery, ct);
                if (string.IsNullOrEmpty(response))
                {
                    return false;
                }

                // Only in the fallback path does the brand field decide whether this is an Telvonex
                // device; an empty brand value stops all feature queries.
                if (telvonexDeviceCheck)
                {
                    // (.*) takes the rest of the line because . does not match a newline; e.g.
                    // "Brand.ProdShortName=X" yields the model name "X".
                    var brandModelCheck = new System.Text.RegularExpressions.Regex(@"Brand.ProdShortName=(.*)", System.Text.RegularExpressions.RegexOptions.Compiled);

                    var regExMatch = brandModelCheck.Match(response);
                    if(!string.IsNullOrEmpty(regExMatch.Groups[1].Value))
                    {
                        this.isTelvonexDevice = true;
                        // Only now, in the fallback path, is the engine created.
                        this.TelvonexDeviceDetected(regExMatch.Groups[1].Value);
                    }
                    else
                    {
                        return false;
                    }
                }

                // The feature flags are read from the same response that carried the brand.
                await this.EnableFeaturesInResponseAsync(response, ct);
            }
            catch (DeviceDriverException e)
            {
                Log.Error(String.Format("Failed to query camera parameters for {0}: {1}", this.currentCameraItem.Name, e.Message));
                return false;
            }

            return true;
        }

        [Localizable(false)]
        private async Task QueryNewOpticsApiAsync(CancellationToken ct)
        {
            try
            {
                var response = await this.deviceDriver.SendPostCommandAsync(
                    "telvonex-cgi/opticscontrol.cgi",
                    "{ \"apiVersion\": \"1.0\", \"method\": \"getCapabilities\" }",
                    ct);

                if (!string.IsNullOrEmpty(response))
                {
                    var json = JObject.Parse(response);
                    var capabilities = json.SelectToken("data.optics[0].capabilities")?.Values<string>();
                    if (capabilities != null)
                    {
                        // Both flags get the same value, so a camera without calibrateFocus also
                        // leaves remoteFocusSupport false.
                        this.remoteFocusSupport = this.useNewOpticsControlApi =
                            capabilities.ToList().Any(category => category.StartsWith("calibrateFocus"));

                        return;
                    }
                    // Reached when the response has no capabilities list; the camera's error
                    // message, if any, is logged.
                    Log.Error("Camera error when querying optics capabilities: " + json.SelectToken("error.message")?.ToString());
                }
            }
            catch (DeviceDriverException e)
            {
                Log.Error(String.Format("Failed to query new optics api {0}: {1}", this.currentCameraItem.Name, e.Message));
            }
        }

        [Localizable(false)]
        private async Task EnableFeaturesInResponseAsync(string response, CancellationToken ct)
        {
            var isMechanicalPtz = false;
            var rolePermissionService = new RolePermissionService();

            if (rolePermissionService.IsFeatureEnabled(Features.OperatorControlsPtzCtrlFeatures))
            {
                // Only preset API version 2.00 enables presets; e.g. "Version=1.00" leaves
                // ptzPresetSupport false.
                this.ptzPresetSupport = response.Contains("Properties.API.PTZ.Presets.Version=2.00");
                this.packageManagerSupport = response.Contains("PackageManager=yes");
                this.washerSupport = response.Contains("NozzlePosition=true");
                // A camera counts as mechanical PTZ only when PTZ is yes and digital PTZ is no.
                isMechanicalPtz = response.Contains("Properties.PTZ.PTZ=yes") &&
                                  response.Contains("Properties.PTZ.DigitalPTZ=no");
            }

            if (rolePermissionService.IsFeatureEnabled(Features.OperatorControlsTemperatureMeasurement))
            {
                this.temperatureDetectionSupport = response.Contains("TemperatureDetection=yes");
            }

            if (rolePermissionService.IsFeatureEnabled(Features.OperatorControlsRemoteFocus))
            {
                this.remoteFocusSupport =
                    response.Contains("OpticsSetup.Focus=yes") ||
                    response.Contains("OpticsSetup.ElectroFocus=yes");
            }

            // Presets, autotracking and compass rebuild the menu themselves once their own loading
            // is done.
            if (this.temperatureDetectionSupport || this.remoteFocusSupport || this.washerSupport)
            {
                this.UpdateContextMenu();
            }

            if (this.ptzPresetSupport)
            {
                await this.LoadPtzPresetsAsync(ct);
            }

            // Autotracking is offered behind its feature flag.
            if (isMechanicalPtz && FeatureFlags.PtzAutotracking)
            {
                var apiDiscoveryService = new ApiDiscoveryService(this.deviceDriver);
                var autotrackingConfiguration = new AutotrackingConfiguration(apiDiscoveryService);

                if (await autotrackingConfiguration.IsSupportedAsync(ct))
                {
                    await this.SetupPtzAutotrackingAsync(autotrackingConfiguration, ct);
                }
            }

            if (this.packageManagerSupport)
            {
                await this.SetupAcapMenusAsync(ct);
            }
        }

        [Localizable(false)]
        private async Task BeginAutofocusAsync(ToolStripMenuItem menu)
        {
            // Disable the menu while the camera performs autofocus
            menu.Enabled = false;

            var autofocusQuery = "autofocus=perform";
            var opticsId = "0";

            if (!isInterconnectedDevice && this.currentCameraItem.Properties.ContainsKey("Channel"))
            {
                var channel = int.Parse(this.currentCameraItem.Properties["Channel"]);
                autofocusQuery += $"&source={channel + 1}";
                opticsId = $"{channel}";
            }

            try
            {
                string response = string.Empty;

                if (this.useNewOpticsControlApi)
                {
                    var requestPath = "telvonex-cgi/opticscontrol.cgi";
                    // Doubled braces in the interpolated string produce literal JSON braces.
                    var requestQuery = $"{{\"apiVersion\":\"1.0\",\"method\":\"performAutofocus\",\"params\":{{\"optics\":[{{\"opticsId\":\"{opticsId}\"}}]}}}}";
                    response = await this.deviceDriver.SendPostCommandAsync(requestPath, requestQuery);
                }
                else
                {
                    var requestPath = "telvonex-cgi/opticssetup.cgi";
                    response = await this.deviceDriver.SendGetCommandAsync(requestPath, autofocusQuery);
                }

                Log.Info(String.Format("Autofocus finished for {0}: {1}", this.currentCameraItem.Name, response));
            }
            catch (DeviceDriverException e)
            {
                Log.Error(String.Format("Failed to send autofocus command for {0}: {1}", this.currentCameraItem.Name, e.Message));
            }

            menu.Enabled = true;
        }

        /// <summary>
        /// Picks the icon from the current theme; ThemeChangedIndicationHandler calls it again on
        /// every theme change.
        /// </summary>
        private void LoadIcon()
        {
            this.Icon = ClientControl.Instance.Theme.ThemeType == ThemeType.Dark
                ? Properties.Resources.CameraFeatures_16x16
                : Properties.Resources.CameraFeaturesDark_16x16;
        }

        /// <summary>
        /// Registers three receivers: theme changes, workspace changes and dewarp starts; each
        /// handler returns null as its reply.
        /// </summary>
        private void SetUpApplicationEventListeners()
        {
            // Theme event
            this.themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(
                this.ThemeChangedIndicationHandler,
                new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));

            // For workspace event
            this.workSpaceChangedRecveiver = EnvironmentManager.Instance.RegisterReceiver(
                this.ShownWorkSpaceChangedHandler,
                new MessageIdFilter(MessageId.SmartClient.ShownWorkSpaceChangedIndication));

            // For dewarp view event
            this.dewarpStartedReceiver = EnvironmentManager.Instance.RegisterReceiver(
                this.DewarpViewStarted,
                new MessageIdFilter(OptimizerMessages.DewarpLiveStarted));
        }

        /// <summary>
        /// Unregisters the handles saved by SetUpApplicationEventListeners and clears them.
        /// </summary>
        private void RemoveApplicationEventListeners()
        {
            EnvironmentManager.Instance.UnRegisterReceiver(this.themeChangedReceiver);
            this.themeChangedReceiver = null;

            EnvironmentManager.Instance.UnRegisterReceiver(this.workSpaceChangedRecveiver);
            this.workSpaceChangedRecveiver = null;

            EnvironmentManager.Instance.UnRegisterReceiver(this.dewarpStartedReceiver);
            this.dewarpStartedReceiver = null;
        }

        /// <summary>
        /// Rebuilds the whole menu from the current flags every time, so it may be called
        /// repeatedly and from any thread. The groups always appear in the same order, each
        /// preceded by a separator when something is already listed.
        /// </summary>
        private void UpdateContextMenu()
        {
            // Menu changes must be made on the UI thread
            if (Application.OpenForms.Count > 0 && Application.OpenForms[0].InvokeRequired)
            {
                try
                {
                    // BeginInvoke returns immediately and repeats this method later on the thread
                    // that owns the first open form; with no open forms it runs on the calling
                    // thread.
                    Application.OpenForms[0].BeginInvoke(new Action(() => this.UpdateContextMenu()));
                }
                catch (ObjectDisposedException)
                {
                    // Happens when/if the application is closed during the delayed invocation
                    // this is not important. No need to log or do anything
                }

                return;
            }

            // Without an engine the camera was never confirmed as an Telvonex device, so no menu is
            // offered.
            if (this.oscEngine == null)
            {
                this.Visible = false;
                return;
            }
            else if (!this.isInLive)
            {
                this.Visible = false;
                return;
            }

            // Each Add method appends its group to the same list and returns it.
            var menuList = new List<ToolStripItem>();

            menuList = this.AddPtzPresetMenus(menuList);

            menuList = this.AddOnScreenControlsMenus(menuList);

            menuList = this.AddCompassControlMenu(menuList);

            menuList = this.AddPtzFocusControlMenu(menuList);

            menuList = this.AddRemoteFocusMenu(menuList);

            menuList = this.AddSpotTemperatureMenus(menuList);

            menuList = this.AddPtzAutotrackingMenus(menuList);

            menuList = this.AddWashingFeatureMenu(menuList);

            this.RebuildContextMenuAndShow(menuList);
        }

        /// <summary>
        /// Adds the preset items only when presets were actually loaded.
        /// </summary>
        private List<ToolStripItem> AddPtzPresetMenus(List<ToolStripItem> menuList)
        {
            if (this.ptzPresetMenuService != null && this.ptzPresetMenuService.HasPresets)
            {
                this.AddMenuSeparatorIfNeeded(menuList);

                foreach (ToolStripMenuItem menu in this.ptzPresetMenuService.PresetMenus)
                {
                    menuList.Add(menu);
                }
            }

            return menuList;
        }

        private List<ToolStripItem> AddOnScreenControlsMenus(List<ToolStripItem> menuList)
        {
            // The engine builds a new menu on every rebuild; isAdmin lets it include admin-only
            // entries.
            var contextMenu = this.oscEngine.CreateContextMenu(this.isAdmin);
            if (contextMenu.Items.Count > 0)
            {
                this.AddMenuSeparatorIfNeeded(menuList);

                // ToList takes a snapshot because items are removed from the engine's collection
                // inside the loop.
                foreach (ToolStripMenuItem menu in contextMenu.Items.Cast<ToolStripItem>().ToList())
                {
                    // Taken out of the engine's menu first, so that it belongs to the button's menu alone.
                    contextMenu.Items.Remove(menu);
                    menuList.Add(menu);
                }
            }

            return menuList;
        }

        private List<ToolStripItem> AddCompassControlMenu(List<ToolStripItem> menuList)
        {
            if (this.compassSupport)
            {
                this.AddMenuSeparatorIfNeeded(menuList);

                // The text follows compassActive, so after a toggle the item offers the opposite
                // action.
                menuList.Add(this.CreateMenu(this.compassActive ? Properties.Resources.HideCompass : Properties.Resources.ShowCompass, Properties.Resources.ShowHideOrientationAidPtz, this.OrientationAidPtz_Click));
            }

            return menuList;
        }

        private List<ToolStripItem> AddPtzFocusControlMenu(List<ToolStripItem> menuList)
        {
            if (this.ptzManualFocusSupport || this.ptzAutoFocusSupport)
            {
                this.AddMenuSeparatorIfNeeded(menuList);

                menuList.Add(this.CreateMenu(Properties.Resources.SetFocus, Properties.Resources.OpenTheFocusControl, this.SetFocusMenuItem_Click));
            }

            return menuList;
        }

        private List<ToolStripItem> AddRemoteFocusMenu(List<ToolStripItem> menuList)
        {
            if (this.remoteFocusSupport)
            {
                this.AddMenuSeparatorIfNeeded(menuList);

                // Remote autofocus has no tooltip.
                menuList.Add(this.CreateMenu(Properties.Resources.AutoFocus, string.Empty, this.AutoFocusMenuItem_Click));
            }

            return menuList;
        }

        private List<ToolStripItem> AddSpotTemperatureMenus(List<ToolStripItem> menuList)
        {
            if (this.temperatureDetectionSupport)
            {
                this.AddMenuSeparatorIfNeeded(menuList);

                menuList.Add(this.CreateMenu(Properties.Resources.MeasureSpotTemperature, Properties.Resources.MeasureSpotTemperatureByClick, this.MeasureTemperatureMenuItem_Click));
            }

            return menuList;
        }

        private List<ToolStripItem> AddPtzAutotrackingMenus(List<ToolStripItem> menuList)
        {
            if (this.ptzAutotrackingOverlayManager != null)
            {
                // The overlay manager supplies its own items; an empty list adds neither items nor
                // a separator.
                var list = this.ptzAutotrackingOverlayManager.CreateMenus();
                if (list.Count > 0)
                {
                    this.AddMenuSeparatorIfNeeded(menuList);

                    menuList.AddRange(list.ToArray());
                }
            }

            return menuList;
        }

        private List<ToolStripItem> AddWashingFeatureMenu(List<ToolStripItem> menuList)
        {
            if (this.washerSupport)
            {
                this.AddMenuSeparatorIfNeeded(menuList);

                menuList.Add(this.CreateMenu(Properties.Resources.StartWasher, Properties.Resources.InitiatesTheWashingProcedure, this.WashingMenu_Click));
            }

            return menuList;
        }

        /// <summary>
        /// Three outcomes: items make the button visible; no items on a confirmed device with
        /// delayed loading show a disabled placeholder; anything else hides the button.
        /// </summary>
        private void RebuildContextMenuAndShow(List<ToolStripItem> menuList)
        {
            this.contextMenu.Items.Clear();
            if (menuList.Count > 0)
            {
                this.contextMenu.Items.AddRange(menuList.ToArray());

                this.Visible = true;
            }
            else if (this.IsUsingDelayLoad() && this.isTelvonexDevice)
            {
                // Example: a 3x3 layout before the first click has sendQueryCommands true, so the
                // button shows the loading text and the click starts the queries.
                this.contextMenu.Items.Add(new ToolStripMenuItem
                {
                    Text = this.sendQueryCommands
                        ? Properties.Resources.LoadingControls
                        : Properties.Resources.NoControlsAvailable,
                    Enabled = false
                });

                this.Visible = true;
            }
            else
            {
                this.Visible = false;
            }
        }

        /// <summary>
        /// Adds a separator only after existing items, so the menu never starts with one.
        /// </summary>
        private void AddMenuSeparatorIfNeeded(List<ToolStripItem> menuList)
        {
            if (menuList.Count > 0)
            {
                menuList.Add(new ToolStripSeparator());
            }
        }

        /// <summary>
        /// Builds a menu item with a click handler and a themed renderer for any sub-items.
        /// </summary>
        private ToolStripMenuItem CreateMenu(string text, string toolTipText, EventHandler eventHandler)
        {
            var menu = new ToolStripMenuItem
            {
                Text = text,
                ToolTipText = toolTipText,
            };

            menu.Click += eventHandler;

            // Configure sub items (if any)
            menu.DropDown.Renderer = ThemeToolStripRenderer.Create();
            return menu;
        }

        private bool IsUsingDelayLoad()
        {
            // When the Telvonex check failed, the camera has to be asked over driver commands first,
            // so loading is never delayed and the button stays hidden until that answer confirms
            // the brand.
            if (this.driverCommandsCheckIfTelvonexDevice)
            {
                return false;
            }
            else if (this.layoutSize.HasValue)
            {
                // Example: layoutSize 4 returns false (load on live start), 9 returns true; a null
                // size falls through and returns true.
                return this.layoutSize > MaxLayoutSizeForDirectLoad;
            }

            return true;
        }

        /// <summary>
        /// Refreshes the icon and the menu so the theme applies to both.
        /// </summary>
        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID source)
        {
            try
            {
                this.LoadIcon();
                this.UpdateContextMenu();
            }
            catch (Exception e)
            {
                this.tracker.TrackException(e, "Theme changed");
            }

            return null;
        }

        /// <summary>
        /// Counts leaf menu items recursively and skips separators and non-menu items. Example: a
        /// submenu with three children plus two plain items gives 5.
        /// </summary>
        private int GetFeatureCount(ToolStripItemCollection toolStripItems)
        {
            var count = 0;
            foreach (ToolStripMenuItem item in toolStripItems.OfType<ToolStripMenuItem>())
            {
                if (item.DropDownItems.Count > 0)
                {
                    count += this.GetFeatureCount(item.DropDownItems);
                }
                else
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Recomputes live state on every change, and rebuilds the menu only when a message and a
        /// shown workspace exist.
        /// </summary>
        private object ShownWorkSpaceChangedHandler(Message message, FQID destination, FQID sender)
        {
            try
            {
                this.isInLive = WindowHelper.IsLiveWorkSpace(this.window);
                if (message != null && ClientControl.Instance.ShownWorkSpace != null)
                {
                    this.UpdateContextMenu();
                }
            }
            catch (Exception e)
            {
                this.tracker.TrackException(e, "WorkSpace changed");
            }

            return null;
        }

        private void OscEngine_OnDescriptionUpdated(object sender, EventArgs e)
        {
            this.UpdateContextMenu();
        }

        /// <summary>
        /// Shows the engine's last error as a modal dialog; keeping it in infoDisplay lets
        /// FocusControl_Deactivate see that it is visible.
        /// </summary>
        private void OscEngine_OnError(object sender, EventArgs e)
        {
            this.infoDisplay = new InfoDisplay(this.oscEngine.LastError);
            this.infoDisplay.ShowDialog();
        }

        /// <summary>
        /// Opens a non-modal focus window whose requests are sent through SendFocusRequestAsync.
        /// </summary>
        private void SetFocusMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                this.tracker.TrackEvent("Focus Control opened");

                var focusControl = new FocusControl(this.ptzAutoFocusSupport);
                focusControl.OnFocusRequest += this.FocusControl_OnFocusRequest;
                focusControl.Deactivate += this.FocusControl_Deactivate;
                focusControl.Show();
            }
            catch (Exception ex)
            {
                this.tracker.TrackException(ex);
            }
        }

        private void AutoFocusMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                this.tracker.TrackEvent("Perform Autofocus");

                // The sender is the clicked menu item, which BeginAutofocusAsync disables while it
                // runs.
                this.BeginAutofocusAsync((ToolStripMenuItem)sender).Track(Tracker.Instance, "Autofocus Request");
            }
            catch (Exception ex)
            {
                this.tracker.TrackException(ex);
            }
        }

        private void OrientationAidPtz_Click(object sender, EventArgs e)
        {
            this.tracker.TrackEvent("Toggle Orientation Aid PTZ");
            // Toggling reads the camera's state first, so a stale compassActive does not invert
            // the wrong way.
            this.ToggleOrientationAidPTZAsync().Track(Tracker.Instance, "Toggle Compass");
        }

        private void WashingMenu_Click(object sender, EventArgs e)
        {
            this.StartWashingProcedureAsync().Track(this.tracker, "Start Washing Procedure");
        }

        private void MeasureTemperatureMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                this.tracker.TrackEvent("Temperature Control opened");

                // Safeguard against multiple instances of the same kind
                if (this.temperatureDisplay != null)
                {
                    this.temperatureDisplay.Close();
                    this.temperatureDisplay = null;
                }

                this.temperatureDisplay = new TemperatureDisplay(this.deviceDriver, this.tracker, this.associatedImageViewerAddOn);
                // Clears the field when the window closes; closing an old window at the step above
                // also triggers this.
                this.temperatureDisplay.FormClosed += (s, a) => this.temperatureDisplay = null;
                this.temperatureDisplay.Show();
            }
            catch (Exception ex)
            {
                this.tracker.TrackException(ex);
            }
        }

        private void FocusControl_OnFocusRequest(object sender, EventArgs e)
        {
            try
            {
                var focusControl = (FocusControl)sender;

                this.SendFocusRequestAsync(focusControl.RequestPath, focusControl.RequestQuery)
                    .Track(this.tracker, "Send Focus Request");
            }
            catch (Exception ex)
            {
                this.tracker.TrackException(ex);
            }
        }

        /// <summary>
        /// Closes the focus window when it loses focus, unless the error dialog is showing; opening
        /// that dialog deactivates the window, which then stays open behind it.
        /// </summary>
        private void FocusControl_Deactivate(object sender, EventArgs e)
        {
            try
            {
                if (this.infoDisplay == null || !this.infoDisplay.Visible)
                {
                    var focusControl = (FocusControl)sender;
                    focusControl.OnFocusRequest -= this.FocusControl_OnFocusRequest;
                    focusControl.Close();
                }
            }
            catch (Exception ex)
            {
                this.tracker.TrackException(ex);
            }
        }

        /// <summary>
        /// Buffers viewers while the camera is unknown, adopts the one whose camera object id
        /// matches, stops listening for new viewers, and forwards the adopted viewer to the engine
        /// and the overlay manager.
        /// </summary>
        private void NewImageViewerControlHandler(ImageViewerAddOn newImageViewerAddOn)
        {
            try
            {
                // Sanity
                if (newImageViewerAddOn.CameraFQID == null)
                {
                    return;
                }

                // Window not yet initialized
                if (this.currentCameraItem == null)
                {
                    // Replayed by QueryCameraInfoAsync once currentCameraItem is set.
                    this.reportedImageViewers.Add(newImageViewerAddOn);
                    return;
                }

                // If this new IVA object is related to this channel, then hook up the IVA as our prefered IVA
                if (newImageViewerAddOn.CameraFQID.ObjectId == this.currentCameraItem?.FQID?.ObjectId)
                {
                    this.associatedImageViewerAddOn = newImageViewerAddOn;
                    this.associatedImageViewerAddOn.LiveStreamInformationEvent += this.LiveStreamInformationEvent;

                    // The associated image viewer has been found, no further events are needed
                    ClientControl.Instance.NewImageViewerControlEvent -= this.NewImageViewerControlHandler;
                }

                // Also runs during replay for viewers that do not match, so an already adopted
                // viewer is handed over again.
                if (this.associatedImageViewerAddOn != null)
                {
                    if (this.oscEngine != null)
                    {
                        this.oscEngine.SetImageViewer(this.associatedImageViewerAddOn);
                    }

                    if (this.ptzAutotrackingOverlayManager != null)
                    {
                        this.ptzAutotrackingOverlayManager.SetImageViewer(this.associatedImageViewerAddOn);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex is NullReferenceException || ex is InvalidOperationException || ex is ArgumentException || ex is IndexOutOfRangeException)
                {
                    // These exceptions are expected from the SDK's event threads
                    // and are only logged, not tracked
                    Log.Error("NewImageViewerControlHandler: Rare MIP SDK exception", ex);
                }
                else
                {
                    this.tracker.TrackException(ex);
                }
            }
        }

        /// <summary>
        /// May fire repeatedly; after the first run the once-only gate in SendQueryCameraInfoAsync
        /// turns further calls into no-ops.
        /// </summary>
        private void LiveStreamInformationEvent(object sender, LiveStreamInformationEventArgs liveinformation)
        {
            try
            {
                this.LiveViewStarted();
            }
            catch (Exception e)
            {
                this.tracker.TrackException(e);
            }
        }

        /// <summary>
        /// Matches the dewarp message against this view item's id rather than the camera's.
        /// </summary>
        private object DewarpViewStarted(Message message, FQID destination, FQID sender)
        {
            try
            {
                if (message.RelatedFQID.ObjectId.Equals(this.viewItemInstance.FQID.ObjectId))
                {
                    this.LiveViewStarted();
                }
            }
            catch (Exception e)
            {
                this.tracker.TrackException(e);
            }

            return null;
        }

        /// <summary>
        /// Without delayed loading, live start triggers the one-time queries; with delayed loading
        /// it only rebuilds the menu so the loading placeholder appears while queries are pending.
        /// </summary>
        private void LiveViewStarted()
        {
            if (!this.IsUsingDelayLoad())
            {
                this.SendQueryCameraInfoAsync(this.cancellationTokenSource.Token).Track(this.tracker, "Query Camera Info");
            }
            else if (this.sendQueryCommands)
            {
                this.UpdateContextMenu();
            }
        }
    }
}
