/*
 * Shows the applications installed on one device as tabs, each tab hosting an embedded Chromium
 * browser on that application's configuration page. LoadApplicationsAsync resets the control and
 * asks the device whether it has package manager support. UpdateAppListAsync then fetches, filters
 * and sorts the list and reports install states, and tabs are built once the control's Load event
 * has run. A five-second timer repeats the fetch and refreshes or rebuilds the tabs. Browsers are
 * pooled in browserCache and handed out through an IsUsed flag, and each async result is dropped
 * when the device field no longer holds the device it was fetched for.
 */
using Telvonex.DeviceBrowser.Properties;
using Telvonex.DeviceBrowser.Util;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Chromium;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Vapix.Applications;
using Telvonex.OptimizerCommon.Vapix.PackageManagement;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// One application entry from either device API. AcapNumber stays 0 for package-manager entries
    /// and for list entries whose ID is not numeric, and Generation is 2 or the value the package
    /// manager reports.
    /// </summary>
    class AcapInfo
    {
        public string Id { get; internal set; }
        public int AcapNumber { get; internal set; }
        public string Name { get; internal set; }
        public string Version { get; internal set; }
        public string ConfigurationPage { get; internal set; }
        public bool IsStopped { get; internal set; }
        public int Generation { get; set; }
    }

    /// <summary>
    /// A pooled browser with its in-use flag; a new one is themed and counted as used from the
    /// start, so CreateBrowser can hand it out directly.
    /// </summary>
    class BrowserInfo
    {
        public BrowserInfo(Theme theme)
        {
            Browser = new ChromeBrowser(Tracker.Instance);
            Browser.ApplyTheme(theme);
            IsUsed = true;
        }
        internal ChromeBrowser Browser { get; set; }
        internal bool IsUsed { get; set; }
    }

    class ApplicationTabControl : UserControl, ISupportTheme
    {
        /// <summary>
        /// Selects what UpdateUI shows over the tabs; the load and timer paths only proceed while
        /// the state they expect is still current.
        /// </summary>
        enum UiState
        {
            NotLoaded,
            Loading,
            Loaded,
            NoApplications,
            Error
        }

        /// <summary>
        /// Raised after each successful list fetch for the current device, from the initial load
        /// and from every timer tick, with the versions of entries that have a nonzero AcapNumber.
        /// </summary>
        public event NewAcapInstallStateEventHandler OnNewAcapInstallState;

        /// <summary>
        /// Application ids dropped by FilterAndSortApplications even when they have a configuration
        /// page.
        /// </summary>
        readonly HashSet<string> ignoredApplicationIds = new HashSet<string>
        {
            "metadataCollector", "Metadata", "RemoteAccess", "deviceDiagnostics",
        };

        string defaultApplication;
        Device device;
        UiState uiState;
        bool hasPackageManagerSupport;
        Theme theme = new Theme();
        IList<AcapInfo> applicationInfoList = new List<AcapInfo>();
        bool isControlLoaded;
        string lastError;
        Timer timer = new Timer();
        /// <summary>
        /// Set around each fetch so a timer tick does not start a second fetch while one is
        /// running.
        /// </summary>
        bool isLoadingAppList;
        /// <summary>
        /// Browsers are reused across tab rebuilds and device changes and are disposed only in
        /// Dispose.
        /// </summary>
        private readonly List<BrowserInfo> browserCache = new List<BrowserInfo>();

        private System.ComponentModel.IContainer components;
        private FlatTabControl flatTabControl;
        private PictureBox pictureBox;
        private Label label;

        public ApplicationTabControl()
        {
            InitializeComponent();
            ApplyTheme(theme);
            // Polls the app list every 5000 ms once a load has succeeded; Timer_Tick skips a tick
            // while a fetch is in flight.
            timer.Interval = 5000;
            timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// Stores the theme for browsers created later, rethemes the pooled ones, and reruns
        /// UpdateUI so the state picture is recolored.
        /// </summary>
        public void ApplyTheme(Theme theme)
        {
            this.theme = theme;
            browserCache.ForEach(bi => bi.Browser.ApplyTheme(theme));

            pictureBox.BackColor = theme.BackColor;

            label.BackColor = theme.BackColor;
            label.ForeColor = theme.ForeColor;

            flatTabControl.ApplyTheme(theme);

            UpdateUI();
        }

        /// <summary>
        /// The device and state fields are shared with the timer and with overlapping calls. After
        /// each await, the code checks that uiState is still Loading and that the device was not
        /// replaced, and a stale load simply stops.
        /// </summary>
        public async Task LoadApplicationsAsync(Device device, string defaultApplication = null)
        {
            // Stops the timer and returns browsers to the pool before the new device is stored.
            UnloadApplications();
            this.device = device;
            this.defaultApplication = defaultApplication;
            uiState = UiState.Loading;
            UpdateUI();

            var deviceToLoad = device;
            try
            {
                // Failures here surface as DeviceDriverException to the catch below;
                // UpdateAppListAsync instead records its own failures in lastError.
                hasPackageManagerSupport = await GetPackageManagerSupportAsync(deviceToLoad);
                await UpdateAppListAsync(deviceToLoad);

                // Text left in lastError by UpdateAppListAsync turns this load into the Error
                // state, unless an unload or a newer load has taken over meanwhile.
                if (lastError != null && uiState == UiState.Loading && deviceToLoad == this.device)
                {
                    uiState = UiState.Error;
                    UpdateUI();
                    return;
                }

                if (uiState == UiState.Loading && deviceToLoad == this.device)
                {
                    // An empty filtered list, for example a device whose only apps lack a
                    // configuration page, shows the NoApplications text.
                    uiState = applicationInfoList.Any() ? UiState.Loaded : UiState.NoApplications;
                    UpdateUI();
                    // Before the Load event has run, the tabs are built later by
                    // ApplicationTabControl_Load.
                    if (isControlLoaded)
                        UpdateTabs();

                    // Also started for NoApplications, so the list keeps being fetched, though
                    // Timer_Tick only touches tabs in the Loaded state.
                    timer.Start();
                }
            }
            catch (DeviceDriverException ex)
            {
                if (uiState == UiState.Loading && deviceToLoad == this.device)
                {
                    lastError = GetLoadAppListErrorText(ex);
                    Log.Error("Failed to get application list for {0}: {1}", device.Host, ex.Message);
                    uiState = UiState.Error;
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Reads one parameter through param.cgi and returns true only when its value is exactly
        /// "yes"; an empty response or no match gives false.
        /// </summary>
        async Task<bool> GetPackageManagerSupportAsync(Device device)
        {
            var deviceDriver = await DeviceCommunicationHelper.CreateDeviceDriverAsync(device, false);

            // Example: Properties.PackageManager.LicenseKeyManagement=no
            var response = await deviceDriver.SendGetCommandAsync("telvonex-cgi/param.cgi", "action=list&group=Properties.PackageManager.LicenseKeyManagement");
            if (!string.IsNullOrEmpty(response))
            {
                var match = Regex.Match(response, "Properties.PackageManager.LicenseKeyManagement=(.+)");
                if (match.Success)
                    return match.Groups[1].Value == "yes";
            }

            return false;
        }

        /// <summary>
        /// Never throws for a failed fetch: the exception is kept and turned into lastError text. A
        /// success clears lastError, replaces applicationInfoList and raises OnNewAcapInstallState.
        /// </summary>
        async Task UpdateAppListAsync(Device deviceToLoad)
        {
            isLoadingAppList = true;
            IEnumerable<AcapInfo> acapInfoList = null;
            Exception loadException = null;

            try
            {
                acapInfoList = await LoadAppListAsync(deviceToLoad);
            }
            catch (Exception ex)
            {
                loadException = ex;
            }

            isLoadingAppList = false;

            // A fetch that finished after UnloadApplications or a newer load changed the device
            // leaves every field untouched.
            if (deviceToLoad != device) // Device changed.
                return;

            if (acapInfoList != null)
            {
                lastError = null;
                applicationInfoList = FilterAndSortApplications(acapInfoList);
                // Install states are built from the unfiltered list, so apps removed by
                // FilterAndSortApplications are still reported.
                var newInstallStateEventArgs = new NewAcapInstallStateEventArgs(CreateInstallStates(acapInfoList, deviceToLoad));
                OnNewAcapInstallState?.Invoke(this, newInstallStateEventArgs);
            }
            else
            {
                lastError = GetLoadAppListErrorText(loadException);
            }
        }

        AcapInstallState CreateInstallStates(IEnumerable<AcapInfo> acapInfoList, Device device)
        {
            var acapList = new List<AcapVersion>();

            foreach (var acap in acapInfoList)
            {
                // Package-manager entries and list entries with a non-numeric ID have AcapNumber 0
                // and are left out.
                if (acap.AcapNumber > 0)
                    acapList.Add(new AcapVersion(acap.AcapNumber, acap.Version));
            }

            return new AcapInstallState(acapList, device.SerialNumber);
        }

        /// <summary>
        /// Returns list-API entries, plus package-manager entries of generation 3 when
        /// hasPackageManagerSupport is set. Timer ticks reuse the value found by the last
        /// LoadApplicationsAsync.
        /// </summary>
        async Task<IEnumerable<AcapInfo>> LoadAppListAsync(Device device)
        {
            var deviceDriver = await DeviceCommunicationHelper.CreateDeviceDriverAsync(device, false);

            // There are two APIs to get application info (gen 2 & 3)
            var acapInfoList = await GetInfoFromListApiAsync(deviceDriver);

            if (hasPackageManagerSupport)
            {
                // Get gen 3 apps too. (We filter on gen 3 so that we don't get duplicates in case the app supports both APIs.)
                var acapInfoList3 = (await GetInfoFromPackageManagerAsync(deviceDriver))
                    .Where(a => a.Generation == 3);

                acapInfoList = acapInfoList.Concat(acapInfoList3);
            }

            return acapInfoList;
        }

        /// <summary>
        /// Uses the package id as both Id and Name, so tab titles and default selection see the id;
        /// any state other than Active counts as stopped.
        /// </summary>
        async Task<IEnumerable<AcapInfo>> GetInfoFromPackageManagerAsync(IDeviceDriver deviceDriver)
        {
            var result = new List<AcapInfo>();
            var pkgManager = new PackageManagementService(deviceDriver);
            var packageInfoList = await pkgManager.ListAsync();
            foreach (var packageInfo in packageInfoList)
            {
                result.Add(new AcapInfo
                {
                    Id = packageInfo.Id,
                    Name = packageInfo.Id,
                    Version = packageInfo.VersionName,
                    ConfigurationPage = packageInfo.MainPage,
                    IsStopped = packageInfo.State != State.Active,
                    Generation = packageInfo.Generation
                });
            }

            return result;
        }

        async Task<IEnumerable<AcapInfo>> GetInfoFromListApiAsync(IDeviceDriver deviceDriver)
        {
            var result = new List<AcapInfo>();
            var appManager = new ApplicationManagementService(deviceDriver);
            var appInfoList = await appManager.ListAsync();
            foreach (var appInfo in appInfoList)
            {
                // A non-numeric ID leaves acapNumber at 0, which excludes the entry from the
                // install state report.
                int.TryParse(appInfo.ApplicationID, out var acapNumber);
                result.Add(new AcapInfo
                {
                    Id = appInfo.Name,
                    AcapNumber = acapNumber,
                    Name = appInfo.NiceName,
                    Version = appInfo.Version,
                    ConfigurationPage = appInfo.ConfigurationPage,
                    IsStopped = appInfo.Status == Status.Stopped,
                    Generation = 2
                });
            }

            return result;
        }

        /// <summary>
        /// When the tab count equals the list count, tabs are updated in place by Id; otherwise all
        /// tabs are rebuilt from pooled browsers, which reloads every page. For example, a tick
        /// that finds the same three apps only refreshes titles and icons, while a fourth app
        /// rebuilds all four tabs. With equal counts, a page whose Id has no match keeps its old
        /// content.
        /// </summary>
        void UpdateTabs()
        {
            if (flatTabControl.Pages.Count() > 0 &&
                flatTabControl.Pages.Count() == applicationInfoList.Count())
            {
                // Just update the header images, the tabs are already correct and ok.
                foreach (var page in flatTabControl.Pages)
                {
                    var info = applicationInfoList.FirstOrDefault(a => a.Id == page.Id);
                    if (info != null)
                    {
                        page.Icon = GetAppIcon(info);
                        page.Name = CreateTabTitle(info);
                        flatTabControl.UpdatePage(page);
                    }
                }
            }
            else
            {
                // Clearing the pages before releasing the browsers lets CreateBrowser hand the
                // same browsers out again in list order.
                flatTabControl.ClearPages();
                // The cleared tabs' browsers go back to the pool, hidden until their tab is selected.
                browserCache.ForEach(bi => bi.Browser.GetUserControl().Visible = false);
                browserCache.ForEach(bi => bi.IsUsed = false);
                if (applicationInfoList.Count() > 0)
                {
                    var tabPages = new List<FlatTabPage>();
                    FlatTabPage selectedPage = null;

                    foreach (AcapInfo info in applicationInfoList)
                    {
                        var page = new FlatTabPage(
                            info.Id, CreateTabTitle(info),
                            CreateBrowser(device, info).GetUserControl(),
                            GetAppIcon(info));

                        tabPages.Add(page);

                        // The default application is matched by Name, not Id. The last matching
                        // entry wins, and with no match the tab control keeps its own selection.
                        if (info.Name == defaultApplication)
                            selectedPage = page;
                    }

                    flatTabControl.SetPages(tabPages);
                    if (selectedPage != null)
                        flatTabControl.SelectededPage = selectedPage;
                }
            }
        }

        string CreateTabTitle(AcapInfo info)
        {
            var title = info.Name;
            // Example: a 40-character name becomes its first 32 characters plus "... ", then a
            // space and the version; names of up to 36 characters are kept whole.
            if (title.Length > 36)
                title = title.Substring(0, 32) + "... ";

            return title + " " + info.Version;
        }

        /// <summary>
        /// Takes the first free browser or creates one, giving a new browser the local storage set
        /// once. It then marks the browser used and loads the app page with the device credentials.
        /// </summary>
        ChromeBrowser CreateBrowser(Device device, AcapInfo info)
        {
            var browserInfo = browserCache.FirstOrDefault(bi => !bi.IsUsed);
            if (browserInfo == null)
            {
                browserInfo = new BrowserInfo(theme);
                browserInfo.Browser.LocalStorage = CameraAssistant.LocalStorageCreator.CreateCameraAssistantSet(theme, TrackingSettings.Enabled);
                browserCache.Add(browserInfo);
            }

            browserInfo.IsUsed = true;
            browserInfo.Browser.SetCredentials(device.UserName, device.Password);
            browserInfo.Browser.LoadPage(CreateAppConfigUrl(device, info), false);
            return browserInfo.Browser;
        }

        /// <summary>
        /// Stopped apps get no icon; running ones get the status icon colored green.
        /// </summary>
        Image GetAppIcon(AcapInfo appInfo)
        {
            if (appInfo.IsStopped)
                return null;

            return Properties.Resources.StatusIcon.Colorize(BrandColors.Green);
        }

        /// <summary>
        /// Keeps entries with a non-blank configuration page and an id outside
        /// ignoredApplicationIds, then puts running apps before stopped ones.
        /// </summary>
        IList<AcapInfo> FilterAndSortApplications(IEnumerable<AcapInfo> applicationList)
        {
            var sortedList = applicationList
                .Where(app =>
                {
                    if (string.IsNullOrWhiteSpace(app.ConfigurationPage))
                        return false;

                    if (ignoredApplicationIds.Contains(app.Id))
                        return false;

                    return true;
                }).ToList();

            sortedList.Sort((app1, app2) =>
            {
                // Within one group only entries with the same name are ordered, the greater
                // version string first, e.g. "2.0" before "1.4"; differently named entries compare
                // equal.
                if (app1.IsStopped == app2.IsStopped)
                    return app1.Name == app2.Name ? -app1.Version.CompareTo(app2.Version) : 0;

                if (!app1.IsStopped && app2.IsStopped)
                    return -1;

                return 1;
            });

            return sortedList;
        }

        string CreateAppConfigUrl(Device device, AcapInfo info)
        {
            // A device with unknown security options throws here, and the exception propagates out
            // of CreateBrowser and UpdateTabs.
            if (device.SecurityOptions == null)
                throw new Exception("Security options unknown");

            var uriBuilder = new UriBuilder();
            
            uriBuilder.Host = device.Host;
            // The ForceHttps flag picks https and the HTTPS port even when other flags are set;
            // otherwise http and the HTTP port are used.
            if (device.SecurityOptions.Value.HasFlag(SecurityOptions.ForceHttps))
            {
                uriBuilder.Scheme = "https://";
                uriBuilder.Port = device.HttpsPort;
            }
            else
            {
                uriBuilder.Scheme = "http://";
                uriBuilder.Port = device.HttpPort;
            }

            uriBuilder.Path = info.ConfigurationPage;
            return uriBuilder.ToString();
        }

        /// <summary>
        /// NotFoundException gives the unsupported-device text; every other exception, and null,
        /// gives the generic text.
        /// </summary>
        string GetLoadAppListErrorText(Exception ex)
        {
            string text;

            if (ex is NotFoundException)
                text = "This device doesn't seem to support applications";
            else
                text = "Sorry, could not get your applications at the moment";
            return text;
        }

        /// <summary>
        /// Makes the first UpdateTabs call when loading finished before the control was shown;
        /// exceptions are reported to the tracker instead of escaping the handler.
        /// </summary>
        void ApplicationTabControl_Load(object sender, System.EventArgs e)
        {
            try
            {
                isControlLoaded = true;
                UpdateTabs();
                Tracker.Instance.TrackEvent("App Tab Shown", "AppCount", applicationInfoList.Count);
            }
            catch (System.Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void FlatTabControl_OnTabSelected(object sender, System.EventArgs e)
        {
            // Must not make views visible prematurely or else the browsers will start loading when they shouldn't.
            flatTabControl.SelectededPage.Content.Visible = true;
        }

        /// <summary>
        /// The continuation runs on the current synchronization context, so UpdateTabs runs on the
        /// thread that owns the controls. UpdateAppListAsync catches fetch errors itself, and tabs
        /// are only refreshed in the Loaded state, leaving Error and NoApplications screens as they
        /// are.
        /// </summary>
        void Timer_Tick(object sender, System.EventArgs e)
        {
            if (device != null && !isLoadingAppList)
            {
                UpdateAppListAsync(device).ContinueWith(a =>
                {
                    if (a.IsFaulted)
                    {
                        Log.Error($"Update app list error: {a.Exception?.InnerException}");
                        return;
                    }

                    if (isControlLoaded && uiState == UiState.Loaded)
                    {
                        try
                        {
                            UpdateTabs();
                        }
                        catch (System.Exception ex)
                        {
                            Log.Error($"Update app tabs error: {ex}");
                        }
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Stops polling first, then clears the list and tabs, aborts every pooled browser, and
        /// hides and frees the browsers for reuse; the browsers themselves stay alive.
        /// </summary>
        public void UnloadApplications()
        {
            timer.Stop();
            applicationInfoList.Clear();
            flatTabControl.ClearPages();
            uiState = UiState.NotLoaded;
            UpdateUI();
            browserCache.ForEach(bi => bi.Browser.Abort());
            browserCache.ForEach(bi => bi.Browser.GetUserControl().Visible = false);
            browserCache.ForEach(bi => bi.IsUsed = false);
        }

        /// <summary>
        /// Reloads the browser whose control is the selected tab's content; nothing happens when no
        /// pooled browser matches.
        /// </summary>
        public void ReloadPage()
        {
            var browserInfo = browserCache
                .FirstOrDefault(bi => bi.Browser.GetUserControl() == flatTabControl?.SelectededPage.Content);
            browserInfo?.Browser.ReloadPage();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                browserCache.ForEach(bi => bi.Browser.Dispose());
                browserCache.Clear();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Maps each state onto the overlay label and picture. In Loaded both are hidden so the
        /// tabs show, and Error shows lastError with the refresh picture.
        /// </summary>
        void UpdateUI()
        {
            switch (uiState)
            {
                case UiState.NotLoaded:
                    label.Visible = true;
                    label.Text = "No applications loaded";
                    pictureBox.Visible = true;
                    pictureBox.Image = Resources.Refresh_32x32.Colorize(
                        theme.ThemeHint == ThemeHint.Dark ? Color.White : BrandColors.Grey7);
                    break;
                case UiState.Loading:
                    label.Visible = false;
                    pictureBox.Visible = true;
                    pictureBox.Image = theme.ThemeHint == ThemeHint.Dark ?
                        Resources.LoaderDarkTheme : Resources.Loader;
                    break;
                case UiState.Loaded:
                    label.Visible = false;
                    pictureBox.Visible = false;
                    break;
                case UiState.NoApplications:
                    label.Visible = true;
                    label.Text = "No applications are available for this device";
                    pictureBox.Visible = false;
                    break;
                case UiState.Error:
                    label.Visible = true;
                    pictureBox.Visible = true;
                    pictureBox.Image = Resources.Refresh_32x32.Colorize(
                        theme.ThemeHint == ThemeHint.Dark ? Color.White : BrandColors.Grey7);
                    label.Text = lastError;
                    break;
            }
        }

        /// <summary>
        /// The refresh picture retries a load for the same device, only from NotLoaded or Error;
        /// the returned task is not awaited.
        /// </summary>
        void PictureBox_Click(object sender, System.EventArgs e)
        {
            if (uiState == UiState.NotLoaded || uiState == UiState.Error)
                LoadApplicationsAsync(device).LogError();
        }

        /// <summary>
        /// Designer layout: the picture and label are added before the docked tab control, so they
        /// sit above it in z-order and can cover it.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox = new PictureBox();
            this.label = new Label();
            this.flatTabControl = new FlatTabControl();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            this.pictureBox.Anchor = AnchorStyles.None;
            this.pictureBox.Image = Resources.Refresh_32x32;
            this.pictureBox.Location = new Point(362, 181);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new Size(32, 32);
            this.pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pictureBox.TabIndex = 1;
            this.pictureBox.TabStop = false;
            this.pictureBox.Visible = false;
            this.pictureBox.Click += new System.EventHandler(this.PictureBox_Click);
            // 
            // label
            // 
            this.label.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.label.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label.ForeColor = SystemColors.GrayText;
            this.label.Location = new Point(18, 123);
            this.label.Name = "label";
            this.label.Size = new Size(721, 55);
            this.label.TabIndex = 2;
            this.label.Text = "No applications loaded";
            this.label.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // flatTabControl
            // 
            this.flatTabControl.BackColor = SystemColors.Window;
            this.flatTabControl.Dock = DockStyle.Fill;
            this.flatTabControl.Location = new Point(0, 0);
            this.flatTabControl.Margin = new Padding(4);
            this.flatTabControl.Name = "flatTabControl";
            this.flatTabControl.Size = new Size(757, 395);
            this.flatTabControl.TabIndex = 0;
            this.flatTabControl.OnTabSelected += new System.EventHandler(this.FlatTabControl_OnTabSelected);
            // 
            // ApplicationTabControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.label);
            this.Controls.Add(this.flatTabControl);
            this.Name = "ApplicationTabControl";
            this.Size = new Size(757, 395);
            this.Load += new System.EventHandler(this.ApplicationTabControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
