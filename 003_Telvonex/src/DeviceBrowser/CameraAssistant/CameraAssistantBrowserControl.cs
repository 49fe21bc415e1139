/*
 * A WinForms control that shows a filterable device tree beside a tabbed area holding an embedded
 * Chromium settings page and an applications tab for the selected device. Selecting a device
 * requests its details asynchronously, then loads the page and applications on the UI thread and
 * shows any notification bar stored for that device. Update availability comes from the install
 * states in acapInstallStates checked through AcapUpdateHandler, which must finish InitializeAsync
 * before any update list or indicator is produced; background results reach the UI through
 * BeginInvoke. Setting changes drive the layout and, for View, a content reload, while theme
 * changes go to both the browser's local storage and the child controls.
 */
using Telvonex.ApplicationTracking;
using Telvonex.DeviceBrowser.AcapStore;
using Telvonex.DeviceBrowser.UI.AcapUpdateUI;
using Telvonex.DeviceBrowser.UI.Controls;
using Telvonex.DeviceBrowser.UI.Util;
using Telvonex.DeviceBrowser.Util;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Chromium;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Telvonex.DeviceBrowser.CameraAssistant
{
  // This class handles the data and the GUI for the device view
  internal class CameraAssistantBrowserControl : UserControl, IDeviceBrowser, IAcapInfoHandler
  {
    private CameraAssistantBrowserSettings settings;
    private NotificationBarContainer notificationContainer;
    /// <summary>
    /// Filter supplied by the host through SetFilter; UpdateFilters combines it with textFilter.
    /// </summary>
    private IDeviceFilter externalFilter;
    /// <summary>
    /// Built from the search box text, or null when the box is empty.
    /// </summary>
    private IDeviceFilter textFilter;
    private ChromeBrowser acaBrowser;
    private ApplicationTabControl applicationTabControl;
    private AcapUpdateHandler acapUpdateHandler;
    private AcapInstallStateCollection acapInstallStates;
    private AcapUpdateForm acapUpdateForm;
    /// <summary>
    /// Re-entrancy guard for UpdateLayout, whose SplitterDistance writes raise SplitterMoved and
    /// call it again.
    /// </summary>
    private bool updatingLayout;
    private IContainer components;
    private SplitContainer splitContainer;
    private DeviceTreeView deviceTreeView;
    private TextBox filterTextBox;
    private ContextMenuStrip contextMenuStrip;
    private Label label1;
    private TabLinkBar tabLinkBar;
    private TableLayoutPanel tableLayoutPanel;
    private Panel contentPanel;
    private ToolStripMenuItem copyDeviceAddressToolStripMenuItem;
    private BorderPanel borderPanel;
    private BorderPanel verticalBorderPanel;
    private ToolStripMenuItem showUpdatesToolStripMenuItem;
    private ToolStripMenuItem reloadToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripMenuItem restartDeviceToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator1;
    /// <summary>
    /// Starts empty and AddDevices replaces nulls with empty lists, so enumerating it never meets
    /// null.
    /// </summary>
    private IEnumerable<Device> deviceList = new List<Device>();
    private IEnumerable<Folder> folderList = new List<Folder>();
    /// <summary>
    /// Holds only Settings and Applications; Undefined is never a key, so lookups with it would
    /// throw.
    /// </summary>
    private Dictionary<CameraAssistantBrowserView, TabLinkBarItem> tabLinks = new Dictionary<CameraAssistantBrowserView, TabLinkBarItem>();
    /// <summary>
    /// At most one bar per device; it is kept while another device is selected and shown again when
    /// that device is selected.
    /// </summary>
    private Dictionary<Device, NotificationBar> deviceNotificationBarMap = new Dictionary<Device, NotificationBar>();
    /// <summary>
    /// Full status per device; UpdateContextMenu reads it with the indexer, so a device needs an
    /// entry before its menu opens.
    /// </summary>
    private Dictionary<Device, DeviceStatus> deviceStatusMap = new Dictionary<Device, DeviceStatus>();
    private Theme theme = new Theme();
    /// <summary>
    /// The bracketed part is the link text that DeviceInfoNotificationBar_OnLinkClicked matches;
    /// comparisons with this text drop the brackets.
    /// </summary>
    private string updateAvailableText = "An update is available for this device. [Show updates]";

    public CameraAssistantBrowserControl(string cachePath)
    {
      InitializeComponent();
      this.acapInstallStates = new AcapInstallStateCollection();
      this.acapUpdateForm = new AcapUpdateForm();
      this.acapUpdateHandler = new AcapUpdateHandler(cachePath);
      // Started without awaiting; if AddDevices runs first, its own list update returns early and
      // this call covers the devices once initialization is done.
      InitAcapUpdateAsync().Track(Tracker.Instance, "Init Acap Update");

      settings = new CameraAssistantBrowserSettings();
      settings.PropertyChanged += Settings_PropertyChanged;

      tabLinkBar.Visible = true;

      acaBrowser = new ChromeBrowser(Tracker.Instance);
      // Local storage is set before any page is loaded so the first load already uses the current
      // theme.
      acaBrowser.LocalStorage = LocalStorageCreator.CreateCameraAssistantSet(theme, TrackingSettings.Enabled);

      applicationTabControl = new ApplicationTabControl();
      applicationTabControl.OnNewAcapInstallState += ApplicationTabControl_OnNewAcapInstallState;

      tabLinks.Add(CameraAssistantBrowserView.Settings, new TabLinkBarItem("Device Settings", acaBrowser.GetUserControl()));
      tabLinks.Add(CameraAssistantBrowserView.Applications, new TabLinkBarItem("Applications", applicationTabControl));
      // Tabs appear in the order they were added to the dictionary: Device Settings, then
      // Applications.
      tabLinkBar.SetItems(tabLinks.Values);

      notificationContainer = new NotificationBarContainer();
      // Placed in column 1, row 0 of the table, above contentPanel in row 1, so bars appear over
      // the content.
      tableLayoutPanel.Controls.Add(notificationContainer, 1, 0);
      notificationContainer.Dock = DockStyle.Fill;
      notificationContainer.TabIndex = 1;
    }

    public UserControl UserControl
    {
      get { return this; }
    }

    public Device SelectedDevice
    {
      get { return deviceTreeView.SelectedDevice; }
      set { deviceTreeView.SelectedDevice = value; }
    }

    public object Settings
    {
      get { return settings; }
    }

    /// <summary>
    /// Replaces the current lists rather than appending to them.
    /// </summary>
    public void AddDevices(IEnumerable<Device> deviceList, IEnumerable<Folder> folderList = null)
    {
      try
      {
        this.deviceList = deviceList ?? new List<Device>();
        this.folderList = folderList ?? new List<Folder>();

        foreach (var device in this.deviceList)
        {
          // Every new device starts as Offline, which gives UpdateContextMenu an entry to read
          // before any status report arrives.
          deviceStatusMap[device] = DeviceStatus.Offline;
        }

        deviceTreeView.LoadDevices(this.deviceList);
        // Runs without awaiting, so the tree is filled before update indicators appear.
        UpdateAcapListAsync().Track(Tracker.Instance, "Update Acap Update List");
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex);
      }
    }

    public void SetFilter(IDeviceFilter deviceFilter)
    {
      try
      {
        // Kept so later text filter changes can be combined with it.
        externalFilter = deviceFilter;
        UpdateFilters();
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex);
      }
    }

    public void SetTheme(ThemeType themeType)
    {
      try
      {
        if (themeType == ThemeType.Dark)
        {
          theme = new Theme
          {
            Name = "Dark",
            BackColor = BrandColors.Grey11,
            SelectedBackColor = BrandColors.Grey9,
            ForeColor = BrandColors.Grey2,
            SelectedForeColor = BrandColors.Grey2,
            ThemeHint = ThemeHint.Dark
          };
        }
        else
        {
          theme = new Theme();
        }

        // Changing the theme after a page is loaded leads to a page reload, which can result in an error page.
        // Changing the theme before the page is loaded results in an error if the page is partly loaded or has not been loaded yet.
        // So we need to make sure that (i) local storage is set before the page is loaded on first call, and that (ii) changing theme
        // toggles the local storage item and not the full local storage set
        if (acaBrowser != null)
        {
          // The script toggles the theme inside the loaded page; the continuation runs on the UI
          // thread via the current synchronization context, so SetTheme must be called from the UI
          // thread.
          acaBrowser.ExecuteScriptAsync(Properties.Resources.ToggleThemeJS)
            .ContinueWith(task =>
            {
              // Replaced whether or not the script succeeded, so the next page load uses the new
              // theme.
              acaBrowser.LocalStorage = LocalStorageCreator.CreateCameraAssistantSet(theme, TrackingSettings.Enabled);
              if (task.IsFaulted)
              {
                Log.Error("Failed to toggle theme.", task.Exception.InnerException);
              }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        // Applied right away to the WinForms controls without waiting for the script.
        Customize(this, theme);
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex);
      }
    }

    public void UpdateDeviceStatus(Device device, DeviceStatus deviceStatus)
    {
      deviceStatusMap[device] = deviceStatus;
      // The tree only tells Offline apart from everything else; every other status is shown as
      // IpDiscovered, while the full value stays in deviceStatusMap.
      var status = deviceStatus == DeviceStatus.Offline ? UI.Controls.DeviceStatus.Offline : UI.Controls.DeviceStatus.IpDiscovered;
      deviceTreeView.UpdateDeviceStatus(device, status);
    }

    public void SetAcapInstallStates(IList<AcapInstallState> acapInstallStateList)
    {
      // Merges the given states into the collection, then refreshes the indicators and context
      // menu.
      acapInstallStates.UpdateStates(acapInstallStateList);
      UpdateAcapUi();
    }

    public IList<AcapInstallState> GetAcapInstallStates()
    {
      return acapInstallStates.States;
    }

    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          if (components != null)
          {
            components.Dispose();
          }
          // The browser is not held in components, so it is disposed here separately.
          acaBrowser.Dispose();
        }
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex);
      }
      base.Dispose(disposing);
    }

    private async Task InitAcapUpdateAsync()
    {
      await acapUpdateHandler.InitializeAsync();
      // Runs the list update once more so devices added during initialization get update
      // information.
      await UpdateAcapListAsync();
    }

    /// <summary>
    /// Handles devices one at a time; each device's details are requested before its update list,
    /// and indicators are refreshed after each device so they appear progressively.
    /// </summary>
    private async Task UpdateAcapListAsync()
    {
      if (!acapUpdateHandler.IsInitialized)
      {
        return;
      }

      foreach (var device in deviceList)
      {
        try
        {
          await device.RequestDeviceDetailsAsync();
        }
        catch (System.ServiceModel.FaultException e) when (e.Message.Contains("Guid"))
        {
          // Just skip
        }

        await acapUpdateHandler.UpdateAcapListAsync(device);
        UpdateAcapUi();
      }
    }

    /// <summary>
    /// Called from background continuations as well as UI events; BeginInvoke needs a window
    /// handle, hence the early return when there is none.
    /// </summary>
    private void UpdateAcapUi()
    {
      if (IsDisposed || !IsHandleCreated)
      {
        return;
      }

      if (deviceTreeView.SelectedDevice != null)
      {
        BeginInvoke(new Action(() =>
        {
          // Update context menu
          UpdateContextMenu(deviceTreeView.SelectedDevice);
        }));
      }

      // Update device list
      if (acapUpdateHandler.IsInitialized && deviceList.Any())
      {
        foreach (var device in deviceList)
        {
          // Matched by serial number; the first matching state wins. A device with no state gets
          // updateAvailable false and its notification is cleared.
          var installState = acapInstallStates.States.FirstOrDefault(s => s.DeviceSerialNumber == device.SerialNumber);
          // True when any version in the device's list has an update according to the handler.
          bool updateAvailable = installState != null && installState.AcapVersionList.Any(v => acapUpdateHandler.IsUpdateAvailable(v, device, true));

          // Each queued action captures its own device and flag, so every device gets the result
          // computed for it.
          BeginInvoke(new Action(() =>
          {
            deviceTreeView.SetUpdateStatus(device, updateAvailable);
            if (updateAvailable)
            {
              CreateDeviceNotification(device, updateAvailableText);
              Tracker.Instance.TrackEvent("ACAP Update Notification Icon Shown", "DeviceId", DataLoggingHelper.GetDeviceId(device));
            }
            else
            {
              ClearDeviceNotification(device);
            }
          }));
        }
      }
    }

    /// <summary>
    /// Walks the control tree depth first; a control implementing ISupportTheme stops the walk for
    /// its subtree.
    /// </summary>
    private void Customize(Control control, Theme theme)
    {
      if (control is ISupportTheme)
      {
        ((ISupportTheme)control).ApplyTheme(theme);
        return; // Let the control handle all child controls if it supports custom themes
      }

      control.BackColor = theme.BackColor;
      control.ForeColor = theme.ForeColor;

      foreach (Control c in control.Controls)
      {
        Customize(c, theme);
      }
    }

    private void UpdateFilters()
    {
      // Rebuilt on every change, external filter first; when neither filter is set an empty list
      // is passed.
      var filterList = new List<IDeviceFilter>();
      if (externalFilter != null)
      {
        filterList.Add(externalFilter);
      }
      if (textFilter != null)
      {
        filterList.Add(textFilter);
      }
      deviceTreeView.SetFilters(filterList);
    }

    private void UpdateContent(string defaultApplication = null)
    {
      // Undefined has no tab, so the Settings tab is used instead.
      if (settings.View == CameraAssistantBrowserView.Undefined)
      {
        tabLinkBar.SelectedTabLinkBarItem = tabLinks[CameraAssistantBrowserView.Settings];
      }
      else
      {
        tabLinkBar.SelectedTabLinkBarItem = tabLinks[settings.View];
      }

      var device = deviceTreeView.SelectedDevice;

      if (device != null)
      {
        // The continuation runs on the UI thread, so the browser and containers can be touched
        // directly.
        device.RequestDeviceDetailsAsync().ContinueWith(task =>
        {
          if (task.IsFaulted)
          {
            var ex = task.Exception.InnerException;
            var message = "Failed to retrieve information about this device.";

            // This fault gets a fixed hint appended and is not sent to the tracker; all other
            // faults get their message appended and are tracked.
            if (ex is System.ServiceModel.FaultException && ex.Message.Contains("Guid"))
            {
              message += "\n\nA hotfix from Milestone is available for this problem:\nhttp://download.milestonesys.com/MTSKB/KB000015009/";
            }
            else
            {
              message += " " + ex?.Message;

              Tracker.Instance.TrackError("Request Device Details", ex);
            }

            acaBrowser.ShowError(message);
            return;
          }

          // Avoid race condition if the user selects a new device while loading different camera...
          if (device != deviceTreeView.SelectedDevice)
          {
            return;
          }

          Log.Debug("Loading content for {0} at {1}", device.Name, device.Host);
          acaBrowser.SetCredentials(device.UserName, device.Password);
          acaBrowser.LoadPage(UrlHandler.GetCameraSettingsUrl(device));

          // Load apps
          applicationTabControl.LoadApplicationsAsync(device, defaultApplication).Track(Tracker.Instance, "Load Applications");

          // Remove previous notification bars
          notificationContainer.ClearNotificationBars();
          // Show device specific notification bar if needed
          if (deviceNotificationBarMap.ContainsKey(device))
          {
            ShowNotificationBar(deviceNotificationBarMap[device], device);
          }
        }, TaskScheduler.FromCurrentSynchronizationContext());
      }
    }

    private void ShowNotificationBar(NotificationBar notificationBar, Device device)
    {
      notificationContainer.ShowNotificationBar(notificationBar);
      // Only the update bar is tracked, recognized by its text with brackets ignored.
      if (MatchStringWithoutBrackets(notificationBar.Info, updateAvailableText))
      {
        Tracker.Instance.TrackEvent("ACAP Update Notification Bar Shown", "DeviceId", DataLoggingHelper.GetDeviceId(device));
      }
    }

    /// <summary>
    /// Removes every '[' and ']' from both strings before comparing, so "An update is available for
    /// this device. [Show updates]" equals the same text without brackets.
    /// </summary>
    private bool MatchStringWithoutBrackets(string string1, string string2)
    {
      var pattern = @"[\[\]]";
      string cleanString1 = System.Text.RegularExpressions.Regex.Replace(string1, pattern, string.Empty);
      string cleanString2 = System.Text.RegularExpressions.Regex.Replace(string2, pattern, string.Empty);

      return cleanString1 == cleanString2;
    }

    private void CreateDeviceNotification(Device device, string info, bool showProgress = false, object userData = null)
    {
      // Returns early when the device already has a bar with the same text, which keeps repeated
      // UpdateAcapUi calls from recreating the bar or showing it again.
      if (deviceNotificationBarMap.ContainsKey(device) && MatchStringWithoutBrackets(deviceNotificationBarMap[device].Info, info))
      {
        return;
      }

      var notificationBar = new NotificationBar(Properties.Resources.Clear_16x16)
      {
        Info = info,
        UserData = userData,
        Icon = Properties.Resources.Info_16x16,
        ProgressIcon = Properties.Resources.Loader,
        ShowProgress = showProgress
      };

      notificationBar.OnClose += NotificationBar_OnClose;
      notificationBar.OnLinkClicked += DeviceInfoNotificationBar_OnLinkClicked;

      // Overwrites any earlier bar for this device with the new one.
      deviceNotificationBarMap[device] = notificationBar;

      // Bars for devices that are not selected are only stored; UpdateContent shows them once the
      // device is selected.
      if (device == deviceTreeView.SelectedDevice)
      {
        notificationContainer.ClearNotificationBars();
        ShowNotificationBar(notificationBar, device);
      }
    }

    private void ClearDeviceNotification(Device device)
    {
      if (deviceNotificationBarMap.ContainsKey(device))
      {
        deviceNotificationBarMap.Remove(device);
      }

      // The container only holds the selected device's bar, so it is cleared only when that device
      // is the one affected.
      if (device == deviceTreeView.SelectedDevice)
      {
        notificationContainer.ClearNotificationBars();
      }
    }

    private void UpdateLayout()
    {
      if (updatingLayout)
      {
        return;
      }

      updatingLayout = true;

      // A minimum of 0 lets the device panel collapse fully when device selection is hidden.
      splitContainer.Panel1MinSize = settings.ShowDeviceSelection ? 200 : 0;

      if (settings.ShowDeviceSelection)
      {
        if (splitContainer.SplitterDistance == 0)
        {
          // Initial split if it has been minimized on startup
          splitContainer.SplitterDistance = 266;
        }
      }
      else
      {
        splitContainer.SplitterDistance = 0;
      }

      filterTextBox.Visible = settings.ShowDeviceSelection;
      tableLayoutPanel.ColumnStyles[0].Width = settings.ShowDeviceSelection ? 2 : 0;
      // Keeps the tab bar aligned with the content pane: at distance 266 it starts at x 286.
      tabLinkBar.Location = new System.Drawing.Point(splitContainer.SplitterDistance + 20, tabLinkBar.Location.Y);
      // Keeps the search box inside the device pane: 266 - 67 - 8 gives a width of 191.
      filterTextBox.Width = splitContainer.SplitterDistance - filterTextBox.Location.X - 8;

      updatingLayout = false;
    }

    private void UpdateContextMenu(Device device)
    {
      // Restart is offered only for the Ok status; any other status disables it.
      var isDeviceOnline = deviceStatusMap[device] == DeviceStatus.Ok;
      var installState = acapInstallStates.States.FirstOrDefault(s => s.DeviceSerialNumber == device.SerialNumber);
      restartDeviceToolStripMenuItem.Enabled = isDeviceOnline;
      // Updates can be shown only after initialization and when an install state exists for the
      // device's serial number.
      showUpdatesToolStripMenuItem.Enabled = acapUpdateHandler.IsInitialized && installState != null;
    }

    private void ShowAcapUpdateForm(Device device)
    {
      // installState is null when no state matches the serial number; it is passed on as is.
      var installState = acapInstallStates.States.FirstOrDefault(s => s.DeviceSerialNumber == device.SerialNumber);
      acapUpdateForm.ShowWindow(acapUpdateHandler, device, installState);
      // Refreshes indicators after the form call in case updates changed the install states.
      UpdateAcapUi();
    }

    private async Task RestartDeviceAsync(Device device)
    {
      Tracker.Instance.TrackEvent("Restart Device");

      try
      {
        // Unload apps else they will keep line active affecting the restart
        applicationTabControl.UnloadApplications();

        // Switches to the settings tab so the restart message shown in the browser is visible.
        tabLinkBar.SelectedTabLinkBarItem = tabLinks[CameraAssistantBrowserView.Settings];
        acaBrowser.ShowError("This could take a while. Try to reload in a couple of minutes.", "Restart initiated");

        // Give the display time to update
        await Task.Delay(1000);

        var deviceDriver = await DeviceCommunicationHelper.CreateDeviceDriverAsync(device, true);
        // Sends the restart request as a GET with an empty query string.
        await deviceDriver.SendGetCommandAsync("telvonex-cgi/restart.cgi", string.Empty);
      }
      catch (Exception e) when (e is DeviceDriverException || (e is System.ServiceModel.FaultException && e.Message.Contains("Guid")))
      {
        Log.Error("Device restart failed (" + device.Name + ")", e);

        // The error is shown only if the restarted device is still selected, so another device's
        // page is left alone.
        if (device == deviceTreeView.SelectedDevice)
        {
          acaBrowser.ShowError("Could not restart the device at the moment. " + e.Message, "Restart failed");
        }
      }
    }

    private void ShowUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        ShowAcapUpdateForm(deviceTreeView.SelectedDevice);
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex);
      }
    }

    private void ReloadContent()
    {
      // Only the visible tab is reloaded; the other tab keeps its content.
      var selectedTabLink = tabLinkBar.SelectedTabLinkBarItem;
      if (selectedTabLink == tabLinks[CameraAssistantBrowserView.Settings])
      {
        acaBrowser.ReloadPage();
      }
      else if (selectedTabLink == tabLinks[CameraAssistantBrowserView.Applications])
      {
        applicationTabControl.ReloadPage();
      }
    }

    private void DeviceBrowserControl_Load(object sender, EventArgs e)
    {
      try
      {
        // Applies the layout once the control loads, which matters when device selection starts
        // hidden.
        UpdateLayout();
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex);
      }
    }

    private void DeviceTreeView_OnDeviceSelected(object sender, EventArgs e)
    {
      try
      {
        // Stops any load still running for the previous device before new content is requested.
        acaBrowser.Abort();
        UpdateContent();
        // Focus moves to the browser only when the user is not typing in the search box, so
        // filtering with the keyboard is not interrupted.
        if (!filterTextBox.Focused)
        {
          acaBrowser.GetUserControl().Focus();
        }
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex);
      }
    }

    private void FilterTextBox_TextChanged(object sender, EventArgs e)
    {
      try
      {
        // An empty box removes the text filter entirely instead of filtering by an empty string.
        if (string.IsNullOrEmpty(filterTextBox.Text))
        {
          textFilter = null;
        }
        else
        {
          textFilter = new DeviceTextFilter(filterTextBox.Text);
        }

        UpdateFilters();
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex);
      }
    }

    private void TabLinkBar_OnTabLinkSelected(object sender, EventArgs e)
    {
      try
      {
        // The content panel holds a single control, the one for the current tab.
        var currentControl = contentPanel.Controls.Count > 0 ? contentPanel.Controls[0] : null;

        // The chosen tab is written back, also while the view is Undefined, so the next device
        // selection keeps it.
        if (tabLinkBar.SelectedTabLinkBarItem == tabLinks[CameraAssistantBrowserView.Settings])
        {
          // Assigning View can raise PropertyChanged, which reloads the content through
          // Settings_PropertyChanged.
          settings.View = CameraAssistantBrowserView.Settings;
        }
        else if (tabLinkBar.SelectedTabLinkBarItem == tabLinks[CameraAssistantBrowserView.Applications])
        {
          settings.View = CameraAssistantBrowserView.Applications;
        }

        // Show content for this selection
        if (tabLinkBar.SelectedTabLinkBarItem.UserData is Control)
        {
          var newControl = (Control)tabLinkBar.SelectedTabLinkBarItem.UserData;
          Customize(newControl, theme);
          newControl.Dock = DockStyle.Fill;
          newControl.Visible = true;
          // The new control is added before the old one is removed, so the panel is never empty in
          // between.
          contentPanel.Controls.Add(newControl);
          if (currentControl != null)
          {
            currentControl.Visible = false;
            contentPanel.Controls.Remove(currentControl);
          }
        }
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex);
      }
    }

    private void SplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
    {
      try
      {
        UpdateLayout();
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex);
      }
    }

    private void NotificationBar_OnClose(object sender, EventArgs e)
    {
      try
      {
        notificationContainer.HideNotificationBar(sender as NotificationBar);
        // Only the selected device's bar is on display, so the closed bar is taken to belong to
        // that device.
        deviceNotificationBarMap.Remove(deviceTreeView.SelectedDevice);
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex);
      }
    }

    private void DeviceInfoNotificationBar_OnLinkClicked(object sender, EventArgs e)
    {
      try
      {
        var deviceInfoNotificationBar = (NotificationBar)sender;

        var device = deviceTreeView.SelectedDevice;
        var linkName = deviceInfoNotificationBar.ClickedLinkName;
        // Link names are the bracketed parts of the bar text; only "Show updates" is handled, any
        // other link does nothing.
        switch (linkName)
        {
          case "Show updates":
            ShowAcapUpdateForm(device);
            break;
        }
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex);
      }
    }

    private void DeviceTreeView_OnContextMenuNeeded(object sender, ContextMenuStripNeededEventArgs args)
    {
      try
      {
        // The context may not be a device; the menu is still attached then, with its enabled
        // states left as they were.
        var device = args.Context as Device;
        if (device != null)
        {
          UpdateContextMenu(device);
        }
        args.ContextMenuStrip = contextMenuStrip;
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex);
      }
    }

    private void CopyDeviceAddressToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (deviceTreeView.SelectedDevice != null)
      {
        // Copies the address built by UrlHandler from the selected device, as text.
        Clipboard.SetText(UrlHandler.GetDeviceUriBuilder(deviceTreeView.SelectedDevice).ToString());
      }
    }

    private void ReloadToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ReloadContent();
    }

    private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      try
      {
        // Layout is reapplied on every property change; content reloads only when View changes.
        UpdateLayout();
        if (e.PropertyName == "View")
        {
          UpdateContent();
        }
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex);
      }
    }

    // Updates the view when the install state reported by the application tab differs from the stored one.
    private void ApplicationTabControl_OnNewAcapInstallState(object sender, NewAcapInstallStateEventArgs args)
    {
      try
      {
        var installStateUpdated = false;

        // UpdateStates reports whether anything changed, so an unchanged state does not trigger a
        // UI refresh.
        if (acapInstallStates.UpdateStates(new List<AcapInstallState>() { args.AcapInstallState }))
        {
          installStateUpdated = true;
        }

        if (installStateUpdated)
        {
          UpdateAcapUi();
        }
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex);
      }
    }

    private void RestartDeviceToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // The task is not awaited; failures not handled inside RestartDeviceAsync are reported
      // through Track.
      RestartDeviceAsync(deviceTreeView.SelectedDevice).Track(Tracker.Instance, "Restart Device");
    }

    /// <summary>
    /// Designer layout; UpdateLayout relies on the initial splitter distance of 266 and the search
    /// box at x 67, and later changes the width of column 0 from the 3 set here.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.splitContainer = new System.Windows.Forms.SplitContainer();
      this.deviceTreeView = new Telvonex.DeviceBrowser.UI.Controls.DeviceTreeView();
      this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.contentPanel = new System.Windows.Forms.Panel();
      this.verticalBorderPanel = new Telvonex.OptimizerCommon.UI.Elements.BorderPanel();
      this.filterTextBox = new System.Windows.Forms.TextBox();
      this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.reloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.copyDeviceAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.restartDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.showUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.label1 = new System.Windows.Forms.Label();
      this.borderPanel = new Telvonex.OptimizerCommon.UI.Elements.BorderPanel();
      this.tabLinkBar = new Telvonex.DeviceBrowser.UI.Controls.TabLinkBar();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
      this.splitContainer.Panel1.SuspendLayout();
      this.splitContainer.Panel2.SuspendLayout();
      this.splitContainer.SuspendLayout();
      this.tableLayoutPanel.SuspendLayout();
      this.contextMenuStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainer
      // 
      this.splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
      this.splitContainer.Location = new System.Drawing.Point(0, 50);
      this.splitContainer.Name = "splitContainer";
      this.splitContainer.Panel1.BackColor = System.Drawing.Color.LightGray;
      this.splitContainer.Panel1.Controls.Add(this.deviceTreeView);
      this.splitContainer.Panel1MinSize = 200;
      this.splitContainer.Panel2.BackColor = System.Drawing.Color.LightGray;
      this.splitContainer.Panel2.Controls.Add(this.tableLayoutPanel);
      this.splitContainer.Size = new System.Drawing.Size(726, 329);
      this.splitContainer.SplitterDistance = 266;
      this.splitContainer.SplitterWidth = 1;
      this.splitContainer.TabIndex = 0;
      this.splitContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.SplitContainer_SplitterMoved);
      // 
      // deviceTreeView
      // 
      this.deviceTreeView.BackColor = System.Drawing.Color.White;
      this.deviceTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.deviceTreeView.Location = new System.Drawing.Point(0, 0);
      this.deviceTreeView.Margin = new System.Windows.Forms.Padding(4);
      this.deviceTreeView.Name = "deviceTreeView";
      this.deviceTreeView.SelectedDevice = null;
      this.deviceTreeView.Size = new System.Drawing.Size(266, 329);
      this.deviceTreeView.TabIndex = 0;
      this.deviceTreeView.OnDeviceSelected += new System.EventHandler(this.DeviceTreeView_OnDeviceSelected);
      this.deviceTreeView.OnContextMenuNeeded += new Telvonex.DeviceBrowser.UI.Controls.ContextMenuStripNeededEventHandler(this.DeviceTreeView_OnContextMenuNeeded);
      // 
      // tableLayoutPanel
      // 
      this.tableLayoutPanel.BackColor = System.Drawing.Color.LightGray;
      this.tableLayoutPanel.ColumnCount = 2;
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 3F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel.Controls.Add(this.contentPanel, 1, 1);
      this.tableLayoutPanel.Controls.Add(this.verticalBorderPanel, 0, 1);
      this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.RowCount = 2;
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel.Size = new System.Drawing.Size(459, 329);
      this.tableLayoutPanel.TabIndex = 0;
      // 
      // contentPanel
      // 
      this.contentPanel.BackColor = System.Drawing.Color.White;
      this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.contentPanel.Location = new System.Drawing.Point(3, 0);
      this.contentPanel.Margin = new System.Windows.Forms.Padding(0);
      this.contentPanel.Name = "contentPanel";
      this.contentPanel.Size = new System.Drawing.Size(456, 329);
      this.contentPanel.TabIndex = 0;
      // 
      // verticalBorderPanel
      // 
      this.verticalBorderPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.verticalBorderPanel.Location = new System.Drawing.Point(0, 0);
      this.verticalBorderPanel.Margin = new System.Windows.Forms.Padding(0);
      this.verticalBorderPanel.Name = "verticalBorderPanel";
      this.verticalBorderPanel.Size = new System.Drawing.Size(3, 329);
      this.verticalBorderPanel.TabIndex = 1;
      // 
      // filterTextBox
      // 
      this.filterTextBox.ForeColor = System.Drawing.SystemColors.GrayText;
      this.filterTextBox.Location = new System.Drawing.Point(67, 15);
      this.filterTextBox.Name = "filterTextBox";
      this.filterTextBox.Size = new System.Drawing.Size(196, 20);
      this.filterTextBox.TabIndex = 0;
      this.filterTextBox.TextChanged += new System.EventHandler(this.FilterTextBox_TextChanged);
      // 
      // contextMenuStrip
      // 
      this.contextMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
      this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.reloadToolStripMenuItem,
            this.copyDeviceAddressToolStripMenuItem,
            this.toolStripSeparator2,
            this.restartDeviceToolStripMenuItem,
            this.toolStripSeparator1,
            this.showUpdatesToolStripMenuItem});
      this.contextMenuStrip.Name = "contextMenuStrip";
      this.contextMenuStrip.Size = new System.Drawing.Size(187, 142);
      // 
      // reloadToolStripMenuItem
      // 
      this.reloadToolStripMenuItem.Name = "reloadToolStripMenuItem";
      this.reloadToolStripMenuItem.Size = new System.Drawing.Size(186, 26);
      this.reloadToolStripMenuItem.Text = "Reload content";
      this.reloadToolStripMenuItem.Click += new System.EventHandler(this.ReloadToolStripMenuItem_Click);
      // 
      // copyDeviceAddressToolStripMenuItem
      // 
      this.copyDeviceAddressToolStripMenuItem.Name = "copyDeviceAddressToolStripMenuItem";
      this.copyDeviceAddressToolStripMenuItem.Size = new System.Drawing.Size(186, 26);
      this.copyDeviceAddressToolStripMenuItem.Text = "Copy device address";
      this.copyDeviceAddressToolStripMenuItem.Click += new System.EventHandler(this.CopyDeviceAddressToolStripMenuItem_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(183, 6);
      // 
      // restartDeviceToolStripMenuItem
      // 
      this.restartDeviceToolStripMenuItem.Name = "restartDeviceToolStripMenuItem";
      this.restartDeviceToolStripMenuItem.Size = new System.Drawing.Size(186, 26);
      this.restartDeviceToolStripMenuItem.Text = "Restart device";
      this.restartDeviceToolStripMenuItem.Click += new System.EventHandler(this.RestartDeviceToolStripMenuItem_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(183, 6);
      // 
      // showUpdatesToolStripMenuItem
      // 
      this.showUpdatesToolStripMenuItem.Enabled = false;
      this.showUpdatesToolStripMenuItem.Image = Telvonex.DeviceBrowser.Properties.Resources.UpdateIcon;
      this.showUpdatesToolStripMenuItem.Name = "showUpdatesToolStripMenuItem";
      this.showUpdatesToolStripMenuItem.Size = new System.Drawing.Size(186, 26);
      this.showUpdatesToolStripMenuItem.Text = "Show updates";
      this.showUpdatesToolStripMenuItem.Click += new System.EventHandler(this.ShowUpdatesToolStripMenuItem_Click);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label1.Location = new System.Drawing.Point(15, 17);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(42, 15);
      this.label1.TabIndex = 3;
      this.label1.Text = "Search";
      // 
      // borderPanel
      // 
      this.borderPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.borderPanel.BackColor = System.Drawing.Color.LightGray;
      this.borderPanel.Location = new System.Drawing.Point(0, 47);
      this.borderPanel.Name = "borderPanel";
      this.borderPanel.Size = new System.Drawing.Size(726, 3);
      this.borderPanel.TabIndex = 5;
      // 
      // tabLinkBar
      // 
      this.tabLinkBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tabLinkBar.Location = new System.Drawing.Point(270, 12);
      this.tabLinkBar.Margin = new System.Windows.Forms.Padding(4);
      this.tabLinkBar.Name = "tabLinkBar";
      this.tabLinkBar.Size = new System.Drawing.Size(452, 31);
      this.tabLinkBar.TabIndex = 4;
      this.tabLinkBar.OnTabLinkSelected += new System.EventHandler(this.TabLinkBar_OnTabLinkSelected);
      // 
      // CameraAssistantBrowserControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.White;
      this.Controls.Add(this.borderPanel);
      this.Controls.Add(this.splitContainer);
      this.Controls.Add(this.tabLinkBar);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.filterTextBox);
      this.Margin = new System.Windows.Forms.Padding(0);
      this.Name = "CameraAssistantBrowserControl";
      this.Size = new System.Drawing.Size(726, 379);
      this.Load += new System.EventHandler(this.DeviceBrowserControl_Load);
      this.splitContainer.Panel1.ResumeLayout(false);
      this.splitContainer.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
      this.splitContainer.ResumeLayout(false);
      this.tableLayoutPanel.ResumeLayout(false);
      this.contextMenuStrip.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
