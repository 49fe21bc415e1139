// Tests of part 004's site design import, compatibility report and OSC manager, through
// the product's own classes as the options control and the admin node join them, against the stand-ins: the
// configuration API (stubs/VideoOS/ConfigurationAPI), the site designer web API (stubs/SiteDesigner) and the
// cameras (stubs/Camera). Each test works on its own copy of the process's site file (StubSite.Current), so the
// changes it makes stay in its own configuration tree. WPF wizard steps cannot load under Mono: step 2 (Windows
// Forms) runs, the pairing and applying of steps 3 and 4 are followed through the classes those steps call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using GarlaLio.CompatibilityTest;
using GarlaLio.Manager;
using GarlaLio.Manager.Data;
using GarlaLio.Manager.UI;
using GarlaLio.Options.SiteDesigner;
using GarlaLio.Options.SiteDesigner.Services;
using GarlaLio.Options.SiteDesigner.UI;
using GarlaLio.Options.SiteDesigner.UI.DevicePairing;
using GarlaLio.Options.SiteDesigner.UI.Step1;
using Stubs.Camera;
using Stubs.SiteDesigner;
using VideoOS.Platform;
using VideoOS.Platform.Proxy.ConfigApi;
using Xunit;

namespace Telvonex.Tests
{
    /// <summary>
    /// Each instance loads its own copy of the current site file, makes it current and reloads the
    /// configuration. Dispose disposes the controls the test created, restores the environment type
    /// and makes the earlier site current again.
    /// </summary>
    public class SiteDesignerTests : IDisposable
    {
        /// <summary>
        /// Field initializers run in textual order, so this captures the site that was current
        /// before the initializer on the site field replaces it.
        /// </summary>
        private readonly StubSite previousSite = StubSite.Current;
        private readonly EnvironmentType previousEnvironment = EnvironmentManager.Instance.EnvironmentType;
        private readonly StubSite site = UseSite(StubSite.Load(StubSite.Current.FilePath));
        private readonly List<Control> controls = new List<Control>();

        /// <summary>
        /// The caller's source path is filled in at build time. Data files therefore resolve
        /// against the folder holding this source file, not the folder the tests run from.
        /// </summary>
        private static string DataFile(string name, [CallerFilePath] string source = "") => Path.Combine(Path.GetDirectoryName(source), "data", name);

        /// <summary>
        /// The configuration is reloaded right after the switch, so it is read again once Current
        /// has changed.
        /// </summary>
        private static StubSite UseSite(StubSite site)
        {
            StubSite.Current = site;
            Configuration.Instance.Reload();
            return site;
        }

        public void Dispose()
        {
            // Each control is disposed through Ui.Run, the way ReadDesign and the OSC test created
            // it.
            controls.ForEach(c => Ui.Run(c.Dispose));
            EnvironmentManager.Instance.EnvironmentType = previousEnvironment;
            UseSite(previousSite);
        }

        /// <summary>Step 1 as the user fills it, then step 2 shown: reads the design and finds the system's devices.</summary>
        private (SiteDesignImportWizardData Data, SiteDesignImportWizardStep2 Step) ReadDesign(string fileContent = null, string accessCode = null)
        {
            // Set before any step is created, so both steps run as the administrator environment.
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.Administrator;
            var data = new SiteDesignImportWizardData();
            var step1 = new ImportMethodSelectionViewModel { SharedData = data };
            step1.IsValidChanged += (s, e) => { };
            // A null access code becomes an empty string; a design read from file content
            // therefore has no access code.
            step1.AccessCodeInput = accessCode ?? string.Empty;
            data.SiteDesignerFileContent = fileContent; // what the browse button reads from the chosen file
            // Step 1 must accept the input before step 2 is built, as the wizard would require.
            Assert.True(step1.IsValid);
            var step = Ui.Get(() => new SiteDesignImportWizardStep2(data));
            step.ValidChanged += (s, e) => { }; // the wizard form listens to every step
            controls.Add(step);
            // The handle is created before the step is made active. The tests then wait on the
            // result of activation through IsValid or the tooltip.
            Ui.Run(() => { step.CreateControl(); step.IsActive = true; });
            return (data, step);
        }

        /// <summary>Step 3's automatic pairing: one design device and one system device of a model pair up.</summary>
        private static List<PairedDevice> Pair(SiteDesignImportWizardData data)
        {
            // A system device is paired only when exactly one design device has its model and no
            // other system device shares that model. For example, two system cameras of one model
            // are both left unpaired, even if the design has that model once.
            var design = data.SiteDesign.Settings.Items.Devices.ToList();
            return data.VmsDevices
                .Select(d => (Vms: d, Design: design.Where(sd => DevicePairingHelper.IsSameModel(new DeviceToPairViewModel(d), sd)).ToList()))
                .Where(p => p.Design.Count == 1 && data.VmsDevices.Count(v => v.Model == p.Vms.Model) == 1)
                .Select(p => new PairedDevice(p.Vms, p.Design[0]))
                .ToList();
        }

        private static T Field<T>(SiteDesignImportWizardStep2 step, string name) => (T)typeof(SiteDesignImportWizardStep2).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(step);

        /// <summary>The message the step shows on its design mark.</summary>
        private static string Tip(SiteDesignImportWizardStep2 step) =>
            Ui.Get(() => Field<ToolTip>(step, "errorToolTip").GetToolTip(Field<PictureBox>(step, "designStatusPicBox")));

        [Fact]
        public void ImportedDesign_LeavesNamesStreamsStorageAndRulesInTheConfiguration()
        {
            // The Entrance camera's microphone is disabled; the design wants it for live audio and recording.
            var microphone = site.MicrophonesOf(site.Hardware[0].Id).Single();
            // Disabled before the design is read, so the later assertion shows that the import
            // enabled the microphone again.
            microphone.Enabled = false;
            var (data, step) = ReadDesign(File.ReadAllText(DataFile("design.asds")));
            Ui.WaitUntil(() => step.IsValid);
            Assert.Equal("Office", data.SiteDesign.Settings.Name);

            data.PairedDevices = Pair(data);
            // Only the design's Entrance and Yard devices find a unique system device of their
            // model.
            Assert.Equal(new[] { "Entrance", "Yard" }, data.PairedDevices.Select(p => p.Design.Name).OrderBy(n => n));

            // Step 4's order (ApplyDesignOnVms.RunDeviceConfiguration).
            new SiteDesignerStorageConfigService().StartStorageSetup(data.PairedDevices);
            new SiteDesignerScheduleConfigService().SetupTimeProfiles(data.SiteDesign.Settings.Items.Devices, data.SiteDesign.Settings.Schedules);
            new SiteDesignerDeviceInfoConfigService().SetupDeviceInfo(data.PairedDevices, data.SiteDesign.Settings.Maps);
            new SiteDesignerStreamConfigService().SetupStreamSettings(data.PairedDevices);
            new SiteDesignerRecordingRulesConfigService().SetupRecordingRules(data.PairedDevices, data.SiteDesign.Settings.Schedules);

            // Read back through the configuration API on the management server's host, the same
            // place the services wrote to.
            var api = ConfigurationServiceHost.Open(site.ManagementServer.HostName);
            string Prop(string path, string key) => api.GetItem(path).Properties.First(p => p.Key == key).Value;
            // The item paths use the first camera of each hardware: Hardware[0] is paired with
            // Entrance and Hardware[1] with Yard.
            var entrance = $"Camera[{site.CamerasOf(site.Hardware[0].Id).First().Id}]";
            var yard = $"Camera[{site.CamerasOf(site.Hardware[1].Id).First().Id}]";
            Assert.Equal("Entrance - Camera 1", Prop(entrance, "Name"));
            Assert.Equal("Yard - Camera 1", Prop(yard, "Name"));
            Assert.Equal("POINT (12.5 55.7)", Prop(entrance, "GisPoint"));
            Assert.True(api.GetItem($"Microphone[{microphone.Id}]").EnableProperty.Enabled);

            // The first two Stream children are the design's first and second streams, in order.
            var streams = api.GetItem($"DeviceDriverSettings[{site.CamerasOf(site.Hardware[0].Id).First().Id}]").Children.Where(c => c.ItemType == "Stream").ToList();
            // Matches a property key that contains "/Resolution/" or "/Codec/" as a path segment.
            string Stream(int n, string key) => streams[n].Properties.First(p => p.Key.Contains("/" + key + "/")).Value;
            Assert.Equal(("1920x1080", "H264"), (Stream(0, "Resolution"), Stream(0, "Codec")));
            Assert.Equal(("1280x720", "H265"), (Stream(1, "Resolution"), Stream(1, "Codec")));

            var storage = api.GetChildItems($"RecordingServer[{site.RecordingServers[0].Id}]/StorageFolder").Single(s => s.DisplayName == "Keep recordings for 14 days");
            // Fourteen days is 14 × 24 × 60 = 20160 minutes.
            Assert.Equal((14 * 24 * 60).ToString(), storage.Properties.First(p => p.Key == "RetainMinutes").Value);
            // Yard's recordings go to the storage folder that the storage setup created.
            Assert.Equal(storage.Path, Prop(yard, "RecordingStorage"));

            var rule = api.GetChildItems("/RuleFolder").Single(r => r.DisplayName == "Office hours");
            // The rule's device ids are joined with ";", and both sides are sorted because the
            // order is not fixed.
            Assert.Equal(new[] { entrance, yard }.OrderBy(p => p), rule.Properties.First(p => p.Key.EndsWith("StartRecording.DeviceIds")).Value.Split(';').OrderBy(p => p));
        }

        [Fact]
        public void DesignFromAccessCode_IsReadFromTheWebApiSetting_AndAnUnknownCodeGetsTheWizardsMessage()
        {
            // A fresh folder for each run, holding a copy of the design named after the access
            // code plus ".asds".
            var folder = Path.Combine(Path.GetTempPath(), "SiteDesignerTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy(DataFile("design.asds"), Path.Combine(folder, "AB12-CD34-EF56.asds"));
            // The server's address goes into TELVONEX_SITEDESIGNER_URL before step 2 is activated.
            Environment.SetEnvironmentVariable("TELVONEX_SITEDESIGNER_URL", SiteDesignerServer.Start(folder));

            var (data, step) = ReadDesign(accessCode: "AB12-CD34-EF56");
            Ui.WaitUntil(() => step.IsValid);
            Assert.Equal(2, data.SiteDesign.Settings.Items.Devices.Count());

            var (unknown, unknownStep) = ReadDesign(accessCode: "ZZ99-ZZ99-ZZ99");
            // An unknown code ends with the step's tooltip showing the could-not-find message, and
            // SiteDesign stays null.
            Ui.WaitUntil(() => Tip(unknownStep) == GarlaLio.Properties.Resources.SiteDesignerCouldNotFindSettingsErrorMessage);
            Assert.Null(unknown.SiteDesign);
        }

        [Fact]
        public void DesignFileWithAnError_GetsTheWizardsMessage_AndTheStepStaysInvalid()
        {
            // Only the time format changes, from "08:00" to "0800"; the rest of the design stays
            // valid.
            var broken = File.ReadAllText(DataFile("design.asds")).Replace("\"start\": \"08:00\"", "\"start\": \"0800\"");
            var (data, step) = ReadDesign(broken);
            Ui.WaitUntil(() => Tip(step) == GarlaLio.Properties.Resources.SiteDesignerSiteDesignerGenericErrorMessage);
            Assert.True(Ui.Get(() => Field<PictureBox>(step, "designStatusPicBox").Visible));
            // The half-second wait gives a late change to IsValid time to show before the negative
            // assertion.
            Thread.Sleep(500);
            Assert.False(Ui.Get(() => step.IsValid));
            Assert.Null(data.SiteDesign);

            // A design without items: the step stays invalid and its progress bar stops.
            var noItems = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(DataFile("design.asds")));
            ((Newtonsoft.Json.Linq.JObject)noItems["settings"]).Remove("items");
            // The same design with its settings' items removed.
            var (_, emptyStep) = ReadDesign(noItems.ToString());
            // Waiting until the marquee stops shows that reading has ended; the step must still be
            // invalid afterwards.
            Ui.WaitUntil(() => !Field<Telvonex.OptimizerCommon.UI.Controls.MarqueeBar>(emptyStep, "statusBar").IsRunning);
            Assert.False(Ui.Get(() => emptyStep.IsValid));
        }

        [Fact]
        public void DeviceDetailsThatFailToLoad_AreAskedForAgain()
        {
            // Step 3 asks each system device for its details; the first answer fails, the second has them.
            var answers = new Queue<Telvonex.OptimizerCommon.Util.Device>(new[] { null,
                new Telvonex.OptimizerCommon.Util.Device("Gate", "1", Telvonex.OptimizerCommon.Util.DeviceType.Camera, "127.0.0.1", "M3058-PLVE", "10.12.1", "00AA", "root", "pass", 80, 443, null, null, null) });
            // The detail callback dequeues one answer per request: null the first time, the filled
            // device the second time.
            var device = new Telvonex.OptimizerCommon.Util.Device("Gate", "1", Telvonex.OptimizerCommon.Util.DeviceType.Camera, "127.0.0.1", "", "", "", "root", "", 80, 443, null, null, null,
                detailsRequestCallback: (s, e) => answers.Dequeue());
            // ThrowsAny is used because Wait wraps a task's failure in an AggregateException.
            Assert.ThrowsAny<Exception>(() => device.RequestDeviceDetailsAsync().Wait());
            device.RequestDeviceDetailsAsync().Wait();
            // The model and password come from the second answer; the device itself was created
            // without them.
            Assert.Equal(("M3058-PLVE", "pass"), (device.Model, device.Password));
        }

        [Theory]
        [InlineData("VMS Corporate 2023 R1", "23.1.0.1", true)]
        [InlineData("VMS Corporate 2017 R1", "11.1.0.1", false)]
        public void CompatibilityReport_SaysWhetherTheSystemVersionIsSupported(string productName, string productVersion, bool supported)
        {
            // The product name and version are written on this test's own site copy, so other
            // tests keep the original values.
            site.ProductName = productName;
            site.ProductVersion = productVersion;
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;

            // What the options control's compatibility button writes.
            var data = new CompatibilityService().GetCompatibilityData();
            // The true argument is passed as the options control's compatibility button passes it.
            var html = new CompatibilityReportService().CreateReport(data, true);

            var operatorControls = data.Single(d => d.FeatureName == GarlaLio.Properties.Resources.OperatorControlsManagement);
            Assert.Equal(supported ? VerifyState.VerifiedOK : VerifyState.VerifiedNotOK, operatorControls.ServerVersion.Result);
            // The report has a "verified_nok" cell exactly when the version is not supported.
            Assert.Equal(!supported, html.Contains("<td id=\"verified_nok\">"));
            Assert.Contains("<td id=\"feature_name\">" + operatorControls.FeatureName + "</td>", html);
        }

        [Fact]
        public void OscManager_ListsTheFeaturesOfTheCameras_AndAToggleChangesTheCameras()
        {
            // Servers are started for this test's own site copy.
            CameraServer.StartAll(site);
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.Administrator;
            var manager = new OscManager();
            var control = Ui.Get(() => { var c = manager.GenerateDetailUserControl(); c.CreateControl(); return c; });
            controls.Add(control);
            var tree = Ui.Get(() => Ui.All<TreeView>(control).Single());
            var list = Ui.Get(() => Ui.All<CheckedListBox>(control).Single());

            // The root lists the features common to every camera that answers; the other brand's camera does not.
            Ui.Run(() => tree.SelectedNode = tree.Nodes[0]);
            // The list is filled and enabled once the root's common features have been read.
            Ui.WaitUntil(() => list.Items.Count > 0 && list.Enabled);
            var nodes = Ui.Get(() => tree.Nodes[0].Nodes.Cast<CameraTreeNode>().ToList());
            // The other brand's camera is the only node that shows as Disconnected.
            Assert.Equal(new[] { "Gate Brandon B200" }, nodes.Where(n => n.DeviceStatus == DeviceStatus.Disconnected).Select(n => n.Text));
            // The server-side OSC state of each camera of the browsed brand, read directly for
            // comparison.
            var telvonex = site.Hardware.Where(h => h.Brand == "Telvonex").Select(h => OscHandlers.Get(CameraServer.GetState(h.Id))).ToList();
            var feature = Ui.Get(() => ((BaseOscFeature)list.Items[0]).Name);
            string Status(OscState camera) => (string)camera.FeatureGroups.Single(g => (string)g["name"] == feature)["status"];
            string State(bool on) => on ? "enabled" : "disabled";
            var on = Ui.Get(() => list.GetItemChecked(0));
            // Before any toggle, every camera's status matches the box's starting check for the
            // first feature.
            Assert.All(telvonex, camera => Assert.Equal(State(on), Status(camera)));

            // Unticking (or ticking) the feature changes it on every camera, and back again.
            foreach (var next in new[] { !on, on })
            {
                Ui.Run(() => list.SetItemChecked(0, next));
                Ui.WaitUntil(() => telvonex.All(camera => Status(camera) == State(next)) && list.Enabled);
            }
        }
    }
}
