// Tests of the on-screen controls, CamDry and PTZ autotracking (part 004) through the plug-in's own code:
// OSCToolbarPluginDefinition.Init hands the host its toolbar plug-ins; each test puts one instance on a one-pane
// camera view as the client does (Init, image viewer add-on, live stream start) against the camera stand-ins
// (stubs/Camera/OscHandlers.cs) and clicks the menus. Run under `xvfb-run -a`.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GarlaLio;
using GarlaLio.CamDry;
using GarlaLio.Client;
using Microsoft.Win32;
using Stubs.Camera;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using Xunit;

namespace Telvonex.Tests
{
    /// <summary>
    /// Runs the toolbar plug-ins the way the client does, against camera servers that record each
    /// request and keep an OSC state per camera. The static Plugins list is built once per test
    /// class by StartPlugins, and every test generates its own instance from it. In each test,
    /// Camera resets the chosen camera's OSC state and request log first. Open then builds a
    /// one-pane view, the instance and an image viewer add-on, waiting for the camera lookup before
    /// the viewer and for the engine before live video. Item and Click find entries in the
    /// instance's context menu by text. Flag and Open queue undo actions that Dispose runs after
    /// closing the instance and any forms the test left open.
    /// </summary>
    public class OnScreenControlsTests : IDisposable
    {
        /// <summary>
        /// Feature flags are DWORD values under this key in HKEY_LOCAL_MACHINE. Flag writes them
        /// for one test and queues the step that puts them back.
        /// </summary>
        private const string FlagsKey = @"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect\Features";
        /// <summary>
        /// A static initializer, so the camera servers start and the definition is initialised once
        /// for the whole class. Every test shares these plug-ins, and Open takes the single plug-in
        /// of the requested type.
        /// </summary>
        private static readonly List<ViewItemToolbarPlugin> Plugins = StartPlugins();
        /// <summary>
        /// Undo steps, run in list order by Dispose. Open puts its step at the front, so the add-on
        /// closes before registry values are restored.
        /// </summary>
        private readonly List<Action> cleanup = new List<Action>();
        /// <summary>
        /// The instance the current test opened. It is null until Open runs, which is why Dispose
        /// uses null-conditional calls.
        /// </summary>
        private ViewItemToolbarPluginInstance instance;

        private static List<ViewItemToolbarPlugin> StartPlugins()
        {
            // The servers for the current site start first. The environment type and the shown
            // live workspace are set before the definition's Init, so the plug-ins start as in the
            // client's live workspace.
            CameraServer.StartAll(StubSite.Current);
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;
            ClientControl.Instance.ShownWorkSpace = new Item(new FQID(EnvironmentManager.Instance.MasterSite.ServerId, ClientControl.LiveBuildInWorkSpaceId, Kind.View), "Live");
            var definition = new OSCToolbarPluginDefinition();
            definition.Init();
            // Each plug-in is initialised once here, and instances are generated from these same
            // objects in every test.
            definition.ViewItemToolbarPlugins.ForEach(p => p.Init());
            return definition.ViewItemToolbarPlugins;
        }

        public void Dispose()
        {
            // Closing is inside try, so the registry and add-on undo steps still run when closing
            // the instance or a form throws.
            try
            {
                Ui.Run(() =>
                {
                    instance?.Close();
                    (instance as IDisposable)?.Dispose();
                    // Every open form except the one named "host" is disposed, so a dialog left
                    // open by a failed test does not show up in the next test's OpenForm.
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Name != "host").ToList()) form.Dispose();
                });
            }
            finally
            {
                cleanup.ForEach(c => c());
            }
        }

        /// <summary>Sets a feature flag for this test and puts the old value back afterwards.</summary>
        private void Flag(string name, bool on = true)
        {
            // CreateSubKey opens the key, or creates it when it is missing. The old value is read
            // before the write, so the undo knows whether to restore it or delete it.
            using (var key = Registry.LocalMachine.CreateSubKey(FlagsKey))
            {
                var old = key.GetValue(name);
                key.SetValue(name, on ? 1 : 0, RegistryValueKind.DWord);
                // The undo opens the key again because this handle is disposed when the using
                // block ends.
                cleanup.Add(() =>
                {
                    using (var k = Registry.LocalMachine.CreateSubKey(FlagsKey))
                    {
                        // A null old value means the flag did not exist before, so it is removed;
                        // passing false stops DeleteValue from throwing if it is already gone.
                        if (old == null) k.DeleteValue(name, false); else k.SetValue(name, old, RegistryValueKind.DWord);
                    }
                });
            }
        }

        /// <summary>A camera of the site by a part of its name, with a fresh stand-in state.</summary>
        private static (Item Camera, CameraState State) Camera(string name)
        {
            // Matches on part of the name, for example "Q6155". First throws when no camera of the
            // site matches.
            var camera = Configuration.Instance.GetItemsByKind(Kind.Camera).First(c => c.Name.Contains(name));
            // Goes from the configuration item to the site's camera by object id, and from there
            // to the hardware id that keys the server state.
            var state = CameraServer.GetState(StubSite.Current.Cameras.First(c => c.Id == camera.FQID.ObjectId).HardwareId);
            // The swap happens under the state's lock, so anything else that locks the same object
            // never sees it half done.
            lock (state)
            {
                // A blank state for the same hardware is seeded through OscHandlers' non-public
                // static Seed, called by reflection. Only its OSC entry is copied across, so every
                // test starts from the seeded values whatever earlier tests changed.
                var fresh = new CameraState(state.Hardware);
                state.Items.Remove(OscHandlers.Key);
                typeof(OscHandlers).GetMethod("Seed", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { fresh });
                state.Items[OscHandlers.Key] = fresh.Items[OscHandlers.Key];
                // Cleared so that checks such as Assert.Empty(state.RequestLog) and
                // RequestLog.Contains see only this test's requests.
                state.RequestLog.Clear();
            }
            return (camera, state);
        }

        /// <summary>The client's part: a one-pane live view of the camera with the plug-in's button, an image viewer and live video.</summary>
        private ViewItemToolbarPluginInstance Open<TPlugin>(Item camera) where TPlugin : ViewItemToolbarPlugin
        {
            // Assigned inside the delegate and read after it, both by the queued OnClose and by
            // the viewer and live-stream steps below.
            ImageViewerAddOn addOn = null;
            Ui.Run(() =>
            {
                var serverId = EnvironmentManager.Instance.MasterSite.ServerId;
                var window = new Item(new FQID(serverId, Guid.NewGuid(), Kind.Window), "Main window");
                window.Properties["Location.X"] = "0";
                window.Properties["Location.Y"] = "0";
                // One rectangle covering the whole 1000 by 1000 layout, which makes a one-pane
                // view.
                var view = new ViewAndLayoutItem(new FQID(serverId, window.FQID.ObjectId, Guid.NewGuid(), FolderType.No, Kind.View), "View", new[] { new Rectangle(0, 0, 1000, 1000) });
                window.AddChild(view);
                // The camera view item carries the camera's object id and its FQID as XML, the two
                // properties set here for the plug-in to read.
                var viewItem = view.AddViewItem(ViewAndLayoutItem.CameraBuiltinId, new Dictionary<string, string>
                {
                    ["CurrentCameraId"] = camera.FQID.ObjectId.ToString(),
                    [ClientControl.EmbeddedCameraFQIDProperty] = camera.FQID.ToXmlNode().OuterXml,
                });
                // Single throws unless the definition handed out exactly one plug-in of TPlugin.
                instance = Plugins.OfType<TPlugin>().Single().GenerateViewItemToolbarPluginInstance();
                instance.Init(viewItem, window);
                // The viewer shows an 800 by 600 image in a 400 by 300 area at 100,100, so the
                // image is scaled down by two in each direction.
                addOn = new ImageViewerAddOn
                {
                    CameraFQID = camera.FQID, WindowInformation = new WindowInformation { Window = window, ViewAndLayoutItem = view },
                    Location = new Point(100, 100), Size = new Size(400, 300), PaintSize = new Size(400, 300), ImageSize = new Size(800, 600),
                };
            });
            // Inserted at the front so the viewer closes before any earlier undo step, such as a
            // flag restore, runs.
            cleanup.Insert(0, () => Ui.Run(addOn.OnClose));
            // Init looks the camera up on a worker thread: a viewer reported while that lookup replays the queued
            // viewers is lost, and live video that starts before the camera's driver exists starts no query. So the
            // viewer comes once the camera is known, and live video once the camera is confirmed (the engine exists).
            Ui.WaitUntil(() => Field(instance, "currentCameraItem") != null);
            Ui.Run(() => ClientControl.Instance.OnNewImageViewerControl(addOn));
            if (instance is OSCToolbarPluginInstance)
            {
                // Polls every 50 ms for up to 3 s for the private oscEngine field. When the engine
                // never appears the loop simply ends, and live video still starts.
                for (var end = DateTime.UtcNow.AddSeconds(3); DateTime.UtcNow < end && Ui.Get(() => Field(instance, "oscEngine")) == null;) Thread.Sleep(50);
                Ui.Run(() => addOn.OnLiveStreamInformation(new LiveStreamInformationEventArgs { LiveStreamActive = true, ImageSize = addOn.ImageSize }));
            }
            return instance;
        }

        /// <summary>
        /// The instance's private contextMenu field; every menu lookup goes through it.
        /// </summary>
        private ContextMenuStrip Menu => (ContextMenuStrip)Field(instance, "contextMenu");

        /// <summary>
        /// Looks up a non-public instance field declared on the object's runtime type. A wrong name
        /// makes GetField return null, and the call then throws NullReferenceException.
        /// </summary>
        private static object Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        /// <summary>The menu item with the text, in the button's menu or its submenus.</summary>
        private ToolStripMenuItem Item(string text)
        {
            // Depth first: each item comes before its submenu entries. Only ToolStripMenuItem
            // entries are walked, so separators and other strip items are skipped.
            IEnumerable<ToolStripMenuItem> All(ToolStripItemCollection items) =>
                items.OfType<ToolStripMenuItem>().SelectMany(i => new[] { i }.Concat(All(i.DropDownItems)));
            // Exact, case-sensitive text match; returns null when no item has the text.
            return All(Menu.Items).FirstOrDefault(i => i.Text == text);
        }

        /// <summary>Clicks the first item with one of the texts once it is there and enabled (the menu is rebuilt as answers come in).</summary>
        private void Click(params string[] texts)
        {
            ToolStripMenuItem item = null;
            // The texts are tried in the order given. The assignment inside the condition keeps
            // the item that was found for the click below.
            Ui.WaitUntil(() => (item = texts.Select(Item).FirstOrDefault(i => i != null && i.Enabled)) != null);
            Ui.Post(item.PerformClick); // posted: a click may open a modal dialog
        }

        private static T OpenForm<T>() where T : Form
        {
            // Only visible forms count, so a form that is created but not yet shown is not
            // returned.
            Ui.WaitUntil(() => Application.OpenForms.OfType<T>().Any(f => f.Visible));
            return Ui.Get(() => Application.OpenForms.OfType<T>().First(f => f.Visible));
        }

        /// <summary>OK as the user presses it: the input is validated when the focus leaves it.</summary>
        private static void Ok(Form dialog)
        {
            // ValidationConstraints.None validates every child control, so the dialog's Validating
            // handlers run before OK is pressed.
            dialog.ValidateChildren(ValidationConstraints.None);
            Ui.All<Button>(dialog).First(b => b.DialogResult == DialogResult.OK).PerformClick();
        }

        /// <summary>
        /// The camera's OSC values as the server holds them after the commands it received.
        /// </summary>
        private static OscState Osc(CameraState state) => OscHandlers.Get(state);

        [Fact]
        public void PresetMenu_GoesToPresetAndMovesCamera()
        {
            var (camera, state) = Camera("Q6155");
            Open<GarlaLio.Client.OSCToolbarPlugin>(camera);
            Ui.WaitUntil(() => instance.Visible && Item("Home") != null && Item("Parking lot") != null);
            Click("Entrance");
            // The pan 45.5, tilt -10 and zoom 3 come from the seeded "Entrance" preset; they only
            // match once the server has moved to it.
            Ui.WaitUntil(() => Osc(state).Pan == 45.5 && Osc(state).Tilt == -10 && Osc(state).Zoom == 3);
        }

        [Fact]
        public void CameraFeatures_RunWithParameterAndShowNewState()
        {
            var (camera, state) = Camera("M3058");
            Open<GarlaLio.Client.OSCToolbarPlugin>(camera);
            Ui.WaitUntil(() => Item("Image") != null && Item("PTZ") != null);
            // Opens the button's menu; the second call below opens it again so it is rebuilt from
            // the camera's new state.
            Ui.Run(instance.Activate);
            Click("Turn IR illumination on");
            Ui.WaitUntil(() => Osc(state).FeatureValues["irIllumination"] == "on");
            Ui.Run(instance.Activate); // the menu shows the camera's new state when opened again
            Ui.WaitUntil(() => Item("Turn IR illumination off") != null);

            Click("Zoom speed");
            var dialog = OpenForm<Telvonex.Osc.UI.Components.ParameterDialog>();
            // The dialog has exactly one NumericUpDown. The camera stores the value as text, hence
            // the check against "75".
            Ui.Run(() => { Ui.All<NumericUpDown>(dialog).Single().Value = 75; Ok(dialog); });
            Ui.WaitUntil(() => Osc(state).FeatureValues["zoomSpeed"] == "75");
        }

        [Fact]
        public void CameraFeatures_WrongValueShowsTheCameraError()
        {
            var (camera, state) = Camera("M3058");
            Open<GarlaLio.Client.OSCToolbarPlugin>(camera);
            Click("Text overlay");
            var dialog = OpenForm<Telvonex.Osc.UI.Components.ParameterDialog>();
            Ui.Run(() => { Ui.All<TextBox>(dialog).Single().Text = "Gate #1!"; Ok(dialog); });
            var error = OpenForm<Telvonex.OptimizerCommon.UI.Elements.InfoDisplay>();
            var text = Ui.Get(() => string.Join(" ", Ui.All<Control>(error).Select(c => c.Text)));
            Assert.Contains(GarlaLio.Properties.Resources.CameraResponseError, text);
            Assert.Contains("Invalid value 'Gate #1!'", text);
            // The rejected text leaves the camera's overlay text as seeded, which is empty.
            Assert.Equal(string.Empty, Osc(state).FeatureValues["overlayText"]);
        }

        [Fact]
        public void PtzCamera_CompassFocusAndWasherReachTheCamera()
        {
            var (camera, state) = Camera("Q6155");
            Open<GarlaLio.Client.OSCToolbarPlugin>(camera);
            Click(GarlaLio.Properties.Resources.ShowCompass);
            Ui.WaitUntil(() => Osc(state).CompassEnabled && Item(GarlaLio.Properties.Resources.HideCompass) != null);
            Click(GarlaLio.Properties.Resources.StartWasher);
            Ui.WaitUntil(() => Osc(state).Auxiliary["tt:WashingProcedure"] >= 1); // driver commands running at once are sent once per running command (see report)
            Click(GarlaLio.Properties.Resources.SetFocus);
            var focus = OpenForm<GarlaLio.Forms.FocusControl>();
            // Autofocus and one step toward far are clicked in a single run. The wait then needs
            // at least one autofocus and a focus position above 5000.
            Ui.Run(() => { Ui.All<Button>(focus).First(b => b.Name == "autoFocusButton").PerformClick(); Ui.All<Button>(focus).First(b => b.Name == "far1Button").PerformClick(); });
            Ui.WaitUntil(() => Osc(state).AutofocusCount >= 1 && Osc(state).Focus > 5000);
        }

        [Fact]
        public void ThermalCamera_AutofocusAndSpotTemperature()
        {
            var (camera, state) = Camera("P3807");
            Open<GarlaLio.Client.OSCToolbarPlugin>(camera);
            Click(GarlaLio.Properties.Resources.AutoFocus);
            Ui.WaitUntil(() => Osc(state).AutofocusCount == 1 && state.RequestLog.Any(r => r.Contains("opticscontrol.cgi")));
            Click(GarlaLio.Properties.Resources.MeasureSpotTemperature);
            var display = OpenForm<GarlaLio.Forms.TemperatureDisplay>();
            var addOn = (ImageViewerAddOn)Field(instance, "associatedImageViewerAddOn");
            // The screen cursor and the viewer click are both set. The click at 200,150 falls
            // inside the 400 by 300 viewer area, which shows an 800 by 600 image.
            Ui.Run(() => { Cursor.Position = new Point(300, 250); addOn.OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, 200, 150, 0)); });
            // The field name is spelled as the form declares it.
            Ui.WaitUntil(() => ((Label)Field(display, "tempratureLabel")).Text == "64 °C");
        }

        [Fact]
        public void DirectDeviceConnection_SendsOverHttp()
        {
            Flag("DirectDeviceConnection");
            var (camera, state) = Camera("M3058");
            Open<GarlaLio.Client.OSCToolbarPlugin>(camera);
            Click(GarlaLio.Properties.Resources.AutoFocus);
            // The exact request line proves autofocus went over HTTP with source 1.
            Ui.WaitUntil(() => Osc(state).AutofocusCount == 1 && state.RequestLog.Contains("GET telvonex-cgi/opticssetup.cgi?autofocus=perform&source=1"));
            // With the flag on, the private deviceDriver is not the driver command sender.
            Assert.IsNotType<Telvonex.OptimizerCommon.DriverCommands.DriverCommandSender>(Field(instance, "deviceDriver"));
        }

        [Fact]
        public void OtherBrand_ButtonStaysHiddenAndCameraIsNotAsked()
        {
            var (camera, state) = Camera("Brandon");
            Open<GarlaLio.Client.OSCToolbarPlugin>(camera);
            // A fixed wait, because the test proves that nothing happens; two seconds give any
            // request time to reach the log.
            Thread.Sleep(2000);
            Assert.False(instance.Visible);
            Assert.Empty(state.RequestLog);
        }

        [Fact]
        public void CamDry_MatchingModelSendsItsAuxiliaryCommand()
        {
            var (camera, state) = Camera("Q6155");
            Open<CamDryPlugin>(camera);
            Ui.WaitUntil(() => instance.Visible);
            Ui.Run(instance.Activate);
            Ui.WaitUntil(() => Osc(state).Auxiliary["speeddry"] >= 1);
        }

        [Fact]
        public void CamDry_OtherModelsStayHidden()
        {
            // Only the item of the returned pair is needed, because the test checks nothing on the
            // camera's state.
            Open<CamDryPlugin>(Camera("M3058").Camera);
            Thread.Sleep(1500);
            Assert.False(instance.Visible);
        }

        [Fact]
        public void Autotracking_MenuStartsAndStopsTracking()
        {
            Flag("PtzAutotracking");
            var (camera, state) = Camera("Q6155");
            Open<GarlaLio.Client.OSCToolbarPlugin>(camera);
            // The first click turns tracking on; the wait below lets the state be read back so the
            // menu offers the off item.
            Click(GarlaLio.Properties.Resources.TurnOnAutotracking);
            Ui.WaitUntil(() => Osc(state).AutotrackingEnabled);
            // The item's text follows the state read back from the camera.
            Click(GarlaLio.Properties.Resources.TurnOffAutotracking);
            Ui.WaitUntil(() => !Osc(state).AutotrackingEnabled);
        }

        [Fact]
        public void Autotracking_WithoutFlagIsNotOffered()
        {
            // Written explicitly as 0, so an absent value is not what is being tested.
            Flag("PtzAutotracking", false);
            var (camera, state) = Camera("Q6155");
            Open<GarlaLio.Client.OSCToolbarPlugin>(camera);
            // Waiting for the washer item and a compass request means the menu has been built from
            // the camera's answers, so a missing item is not just late.
            Ui.WaitUntil(() => Item(GarlaLio.Properties.Resources.StartWasher) != null && state.RequestLog.Any(r => r.Contains("ptzcompass.cgi")));
            Assert.Null(Item(GarlaLio.Properties.Resources.TurnOnAutotracking));
            // Without the flag, the API discovery request is never sent either.
            Assert.DoesNotContain(state.RequestLog, r => r.Contains("apidiscovery.cgi"));
        }
    }
}
