// Tests of the device browser library (part 003) through its own code: DeviceBrowserFactory's camera
// assistant browser in a shown form, against the camera and app store stand-ins (stubs/Camera, stubs/AppStore).
// The controls live on one UI thread with its own message loop; run under `xvfb-run -a`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Stubs.AppStore;
using Stubs.Camera;
using Telvonex.DeviceBrowser;
using Telvonex.DeviceBrowser.AcapStore;
using Telvonex.DeviceBrowser.CameraAssistant;
using Telvonex.DeviceBrowser.UI.AcapUpdateUI;
using Telvonex.DeviceBrowser.UI.Controls;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests
{
    /// <summary>
    /// Each fact gets a new instance, so the constructor resets the camera servers' state and makes
    /// a fresh cache folder before every test. Dispose closes the form and puts back the package
    /// hash that the update-dialog test breaks.
    /// </summary>
    public class DeviceBrowserTests : IDisposable
    {
        // The runner may shadow-copy the assemblies, so the site file is taken from the test folder itself.
        private static readonly StubSite SharedSite = StubSite.Current = StubSite.Load(StubSite.DefaultPath());
        /// <summary>
        /// Every instance shares the one site that the static initializer loaded and made current.
        /// Camera state therefore carries over between tests unless the constructor resets it.
        /// </summary>
        private readonly StubSite site = SharedSite;
        private readonly string cachePath = Path.Combine(Path.GetTempPath(), "DeviceBrowserTests", Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Built in the constructor from the hardware whose Brand matches, in site.Hardware order.
        /// The tests index devices[0] to devices[2], and the first test expects exactly three of
        /// them to be visible.
        /// </summary>
        private readonly List<Telvonex.DeviceBrowser.Device> devices;
        private Form form;
        private IDeviceBrowser browser;

        public DeviceBrowserTests()
        {
            // The value that AppStoreServer.Start returns goes into TELVONEX_STORE_URL. That
            // happens before any browser or AcapUpdateHandler is created in a test.
            CameraServer.StartAll(site);
            Environment.SetEnvironmentVariable("TELVONEX_STORE_URL", AppStoreServer.Start(site));
            // Each device carries its StubHardware as user data, which Camera() casts back to
            // reach that device's server state. The two port arguments are h.Port and 443.
            devices = site.Hardware.Where(h => h.Brand == "Telvonex")
                .Select(h => new Telvonex.DeviceBrowser.Device(h.Name, DeviceType.Camera, h.HostName, h.Model, h.SerialNumber, h.UserName, h.Password, h.Port, 443, SecurityOptions.None, h, isComplete: true))
                .ToList();
            // Fresh camera state for each test: the seed of the stand-in.
            foreach (var hardware in site.Hardware)
            {
                // Undoes the edits tests make: the wrong-password test changes Password and
                // AuthScheme, the applications test adds "heatmap", and the install-state test
                // raises "objectanalytics" to "1.1.0". RestartCount is not reset, which is why the
                // restart test reads its starting count first.
                var state = CameraServer.GetState(hardware.Id);
                state.Password = hardware.Password;
                state.AuthScheme = "Digest";
                state.Applications.RemoveAll(a => a.Name == "heatmap");
                state.Applications.Where(a => a.Name == "objectanalytics").ToList().ForEach(a => a.Version = "1.0.2");
            }
            Directory.CreateDirectory(cachePath);
        }

        public void Dispose()
        {
            // The form stays null when a test never opens one. It is disposed through Ui.Run, the
            // same way it was created.
            if (form != null) Ui.Run(() => form.Dispose());
            // This runs whether or not the test passed, so a failing update-dialog test does not
            // leave the broken hash for package 1002 in place for later tests.
            AppStoreServer.RestoreHash(1002);
        }

        /// <summary>
        /// Everything runs inside one Ui.Run call, in this order: the control is docked and shown
        /// in the form, the devices are added, every device is reported Ok, and only then is a
        /// device selected. The selected device is devices[0] when none is given.
        /// </summary>
        private void Open(Telvonex.DeviceBrowser.Device selected = null)
        {
            Ui.Run(() =>
            {
                var factory = new DeviceBrowserFactory();
                factory.Settings.CachePath = cachePath;
                browser = factory.Create(DeviceBrowserType.CameraAssistant);
                form = new Form { Width = 1000, Height = 600 };
                browser.UserControl.Dock = DockStyle.Fill;
                form.Controls.Add(browser.UserControl);
                form.Show();
                browser.AddDevices(devices);
                devices.ForEach(d => browser.UpdateDeviceStatus(d, Telvonex.DeviceBrowser.DeviceStatus.Ok));
                browser.SelectedDevice = selected ?? devices[0];
            });
        }

        /// <summary>
        /// Relies on the StubHardware that the constructor stored as each device's UserData; for
        /// any other user data the cast throws.
        /// </summary>
        private CameraState Camera(Telvonex.DeviceBrowser.Device device) => CameraServer.GetState(((StubHardware)device.UserData).Id);
        private IEnumerable<DeviceControl> DeviceControls() => Ui.All<DeviceControl>(browser.UserControl);
        private void ShowView(CameraAssistantBrowserView view) => Ui.Run(() => ((CameraAssistantBrowserSettings)browser.Settings).View = view);
        /// <summary>
        /// Collects the page names of every FlatTabControl under the browser and sorts them with
        /// the default comparer. This lets the tests compare against alphabetically listed arrays
        /// with SequenceEqual, whatever order the tabs have.
        /// </summary>
        private string[] AppTabs() => Ui.Get(() => Ui.All<FlatTabControl>(browser.UserControl).SelectMany(t => t.Pages).Select(p => p.Name).OrderBy(n => n).ToArray());

        [Fact]
        public void ListsTheDevicesWithStatusAndTheTextFilterNarrowsThem()
        {
            Open();
            // Open reports all three devices Ok, and this waits until all three controls are
            // visible.
            Ui.WaitUntil(() => DeviceControls().Count(dc => dc.Visible) == 3);
            Ui.Run(() => browser.UpdateDeviceStatus(devices[1], Telvonex.DeviceBrowser.DeviceStatus.Offline));
            Ui.WaitUntil(() => DeviceControls().Single(dc => dc.Device == devices[1]).DeviceStatus == Telvonex.DeviceBrowser.UI.Controls.DeviceStatus.Offline);
            // A device the browser reports as Ok shows on its control as IpDiscovered, while
            // Offline shows as Offline.
            Assert.Equal(Telvonex.DeviceBrowser.UI.Controls.DeviceStatus.IpDiscovered, Ui.Get(() => DeviceControls().Single(dc => dc.Device == devices[0]).DeviceStatus));

            Ui.Run(() => Ui.All<TextBox>(browser.UserControl).Single(t => t.Name == "filterTextBox").Text = "p3807");
            // SequenceEqual requires devices[1] to be the only visible device, not just one of
            // them.
            Ui.WaitUntil(() => DeviceControls().Where(dc => dc.Visible).Select(dc => dc.Device).SequenceEqual(new[] { devices[1] }));
            Ui.Run(() => Ui.All<TextBox>(browser.UserControl).Single(t => t.Name == "filterTextBox").Text = string.Empty);
            // Clearing the filter text makes all three devices visible again.
            Ui.WaitUntil(() => DeviceControls().Count(dc => dc.Visible) == 3);
        }

        [Fact]
        public void DeviceSettingsTabShowsTheCameraPage()
        {
            Open(devices[2]);
            Ui.WaitUntil(() => Ui.All<WebEngine.WebView>(browser.UserControl).Any(w => w.Title == devices[2].Model + " - Device Settings"));
            // Takes the first web view that has a title, assuming it is the Device Settings page
            // waited for above.
            var text = Ui.Get(() => Ui.All<WebEngine.WebView>(browser.UserControl).First(w => w.Title != null).PageText);
            Assert.Contains("Serial number " + devices[2].SerialNumber, text);
        }

        [Fact]
        public void ApplicationsTabListsTheCameraAppsAndSeesAChangeAtTheNextPoll()
        {
            Open();
            ShowView(CameraAssistantBrowserView.Applications);
            // Motion Guard and Object Analytics from list.cgi, People Counter only from the package manager;
            // the metadata collector has no page and is left out.
            Ui.WaitUntil(() => AppTabs().SequenceEqual(new[] { "Motion Guard 4.5.1", "Object Analytics 1.0.2", "peoplecounter 2.0.0" }));

            // The edit is made under a lock on the state object, as the later version edit is.
            lock (Camera(devices[0])) Camera(devices[0]).Applications.Add(new CameraApplication { Name = "heatmap", NiceName = "Heat Map", Version = "1.0", ConfigurationPage = "local/heatmap/index.html" });
            // The longer timeout leaves room for the next poll to pick up the added application.
            Ui.WaitUntil(() => AppTabs().Contains("Heat Map 1.0"), 12000);
            // The page of the application tab shown is fetched from the camera.
            Ui.WaitUntil(() => Ui.All<WebEngine.WebView>(browser.UserControl).Any(w => AppTabs().Contains(w.Title)));
        }

        [Fact]
        public void ClickedApplicationsTabStaysChosenForTheNextDevice()
        {
            Open();
            var tabBar = Ui.Get(() => Ui.All<TabLinkBar>(browser.UserControl).Single());
            var applicationsButton = Ui.Get(() => Ui.All<TabLinkButton>(tabBar).Single(b => b.Label == "Applications"));
            // Invoking the private click handler by reflection, with the button as sender and null
            // event arguments, is how the tab is clicked here.
            Ui.Run(() => typeof(TabLinkBar).GetMethod("TabLinkButton_MouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tabBar, new object[] { applicationsButton, null }));
            Ui.Run(() => browser.SelectedDevice = devices[1]);
            Ui.WaitUntil(() => AppTabs().Length == 3);
            // The selected tab is still Applications after another device was selected.
            Assert.Equal("Applications", Ui.Get(() => tabBar.SelectedTabLinkBarItem.Name));
        }

        [Fact]
        public void RestartReachesTheCamera()
        {
            Open(devices[1]);
            Ui.WaitUntil(() => browser.SelectedDevice == devices[1]);
            // Counting from the current value keeps the check independent of restarts left over
            // from earlier tests.
            var before = Camera(devices[1]).RestartCount;
            // Reaches the private menu item by its field name through Field.
            Ui.Run(() => ((ToolStripMenuItem)Field(browser, "restartDeviceToolStripMenuItem")).PerformClick());
            Ui.WaitUntil(() => Camera(devices[1]).RestartCount == before + 1);
        }

        [Fact]
        public void WrongPasswordShowsTheApplicationsErrorAndBasicChallengeIsAnswered()
        {
            // Both changes come before Open, so the first load of each device already meets them.
            Camera(devices[0]).Password = "changed";
            Camera(devices[1]).AuthScheme = "Basic";
            Open();
            ShowView(CameraAssistantBrowserView.Applications);
            Ui.WaitUntil(() => Ui.All<Label>(browser.UserControl).Any(l => l.Visible && l.Text == "Sorry, could not get your applications at the moment"));

            Ui.Run(() => browser.SelectedDevice = devices[1]);
            // Three tabs for devices[1] show that its Basic challenge was answered.
            Ui.WaitUntil(() => AppTabs().Length == 3);
        }

        [Fact]
        public void DeviceWithANewerAppInTheStoreIsMarked()
        {
            Open();
            // The M3058's apps are loaded once it is selected; the store has Object Analytics 1.1.0 for it.
            Ui.WaitUntil(() => DeviceControls().Any(dc => dc.Device == devices[0] && dc.IsUpdate), 20000);
            // The P3807 has the same app, but the store offers no newer version for its model.
            Ui.Run(() => browser.SelectedDevice = devices[1]);
            // A state for devices[1] shows that its check has run. The half-second sleep then
            // gives a wrongly set mark time to appear before the negative assertion.
            Ui.WaitUntil(() => ((IAcapInfoHandler)browser).GetAcapInstallStates().Any(s => s.DeviceSerialNumber == devices[1].SerialNumber));
            Thread.Sleep(500);
            Assert.False(Ui.Get(() => DeviceControls().Single(dc => dc.Device == devices[1]).IsUpdate));
        }

        [Fact]
        public void InstallStatesGoInAndOutThroughIAcapInfoHandler()
        {
            Open();
            var handler = (IAcapInfoHandler)browser;
            // In: a state for the Q6155 marks it without it being selected.
            Ui.Run(() => handler.SetAcapInstallStates(new List<AcapInstallState> { new AcapInstallState(new[] { new AcapVersion(143, "1.0.2") }, devices[2].SerialNumber) }));
            // Marks devices[2] from the state alone; it is never selected.
            Ui.WaitUntil(() => DeviceControls().Any(dc => dc.Device == devices[2] && dc.IsUpdate), 20000);
            // Out: the selected M3058's state as its camera reports it, and again after an update on the camera.
            Ui.WaitUntil(() => Ui.Get(() => handler.GetAcapInstallStates()).Any(s => s.DeviceSerialNumber == devices[0].SerialNumber
                && s.AcapVersionList.Contains(new AcapVersion(143, "1.0.2")) && s.AcapVersionList.Contains(new AcapVersion(4, "4.5.1"))));
            // The Applications view is shown before the camera's version changes, so the next poll
            // sees the edit, as in the applications test.
            ShowView(CameraAssistantBrowserView.Applications);
            lock (Camera(devices[0])) Camera(devices[0]).Applications.First(a => a.Name == "objectanalytics").Version = "1.1.0";
            Ui.WaitUntil(() => Ui.Get(() => handler.GetAcapInstallStates()).Any(s => s.DeviceSerialNumber == devices[0].SerialNumber
                && s.AcapVersionList.Contains(new AcapVersion(143, "1.1.0"))), 12000);
            // Once the camera reports 1.1.0, devices[0] is no longer marked.
            Ui.WaitUntil(() => DeviceControls().Any(dc => dc.Device == devices[0] && !dc.IsUpdate));
        }

        [Fact]
        public void UpdateDialogDownloadsTheCheckedPackageShowsReleaseNotesRefusesAWrongHashAndForgets()
        {
            // A handler that reads the store while it advertises a wrong hash for Object Analytics 1.1.0, and one that reads it after.
            AppStoreServer.BreakHash(1002);
            // InitializeAsync and UpdateAcapListAsync must both finish before RestoreHash, so that
            // this handler keeps the wrong hash while the second handler reads the right one.
            var broken = new AcapUpdateHandler(cachePath);
            broken.InitializeAsync().Wait();
            broken.UpdateAcapListAsync(devices[0]).Wait();
            AppStoreServer.RestoreHash(1002);
            var updates = new AcapUpdateHandler(cachePath);
            updates.InitializeAsync().Wait();
            updates.UpdateAcapListAsync(devices[0]).Wait();
            var installed = new AcapInstallState(new[] { new AcapVersion(143, "1.0.2"), new AcapVersion(4, "4.5.1") }, devices[0].SerialNumber);
            AcapUpdateForm dialog = null;
            Ui.Run(() =>
            {
                dialog = new AcapUpdateForm();
                form = new Form();
                form.Show();
                // ShowWindow is queued with BeginInvoke on the new form, so Ui.Run returns without
                // waiting for it.
                form.BeginInvoke(new Action(() => dialog.ShowWindow(updates, devices[0], installed)));
            });
            Control Named(string name) => Ui.All<Control>(dialog).Single(c => c.Name == name);
            // The status is the fourth column of the list's only row; Single throws if the list
            // does not hold exactly one row.
            string Status() => ((ListView)Named("updateListView")).Items.Cast<ListViewItem>().Single().SubItems[3].Text;

            // Only the Object Analytics update is offered, with its release notes.
            Ui.WaitUntil(() => dialog.Visible && ((ListView)Named("updateListView")).Items.Count == 1);
            Ui.WaitUntil(() => Named("releaseNotesTextBox").Text.Contains("Counts crossing objects"));

            var folder = Path.Combine(cachePath, "ok");
            Ui.Run(() => { Named("folderTextBox").Text = folder; ((Button)Named("downloadButton")).PerformClick(); });
            Ui.WaitUntil(() => Status().StartsWith("Saved to"));
            var saved = Directory.GetFiles(folder).Single();
            // The saved file must hold the same bytes as package 1002 on AppStoreServer.
            Assert.Equal(AppStoreServer.Packages.Single(p => p.Id == 1002).Bytes, File.ReadAllBytes(saved));

            // The same dialog is shown again, now with the handler that holds the wrong hash.
            Ui.Run(() => dialog.ShowWindow(broken, devices[0], installed));
            var refusedFolder = Path.Combine(cachePath, "refused");
            Ui.Run(() => { Named("folderTextBox").Text = refusedFolder; ((Button)Named("downloadButton")).PerformClick(); });
            Ui.WaitUntil(() => Status().StartsWith("Refused"));
            // Passes whether the refused folder was never made or was left empty.
            Assert.False(Directory.Exists(refusedFolder) && Directory.GetFiles(refusedFolder).Any());

            Ui.Run(() => ((Button)Named("forgetButton")).PerformClick());
            Ui.WaitUntil(() => Status().StartsWith("Forgotten"));
            Assert.False(broken.IsUpdateAvailable(new AcapVersion(143, "1.0.2"), devices[0], true));
            // After Forget, the broken handler reports no update for 1.0.2 when the third argument
            // is true, but still reports one when it is false.
            Assert.True(broken.IsUpdateAvailable(new AcapVersion(143, "1.0.2"), devices[0], false));
            Ui.Run(() => dialog.Close());
        }

        /// <summary>
        /// Throws NullReferenceException if no private instance field has that name.
        /// </summary>
        private static object Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }
}
