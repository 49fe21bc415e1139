// Tests of the dewarping plug-in (part 002) through its own code as the host
// joins it: VideoDewarpDefinition.Init, the view item manager's user control on a camera of the site (its
// frames drawn by the renderer stand-in), the toolbar plug-in instances, the options page, the joystick
// stand-in, the camera stand-ins' transform tables (stubs/Camera/DewarpHandlers.cs). The controls live on one
// UI thread with its own message loop; run under `xvfb-run -a` with STUB_SITE/STUB_STORE set.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CustomTransform.TransformTable;
using PelreTro;
using PelreTro.Client;
using PelreTro.Utility;
using SharpDX.DirectInput;
using Stubs.Camera;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.UI;
using Xunit;

namespace Telvonex.Tests
{
    /// <summary>
    /// Drives the dewarping plug-in the way the host client does, on a site of simulated cameras.
    /// xUnit makes a new instance for each test, so the constructor starts the site's camera
    /// servers, shows the live workspace and runs the definition's Init on the UI thread before
    /// every test. Dispose runs the collected closers, closes the definition and restores the
    /// static snapshot path. Open builds a view item, its manager, control, form and toolbar
    /// buttons in host order, then waits for frames before handing back a View. Field, Invoke and
    /// Raise reach private members by reflection, so renaming those members breaks the tests.
    /// </summary>
    public class DewarpTests : IDisposable
    {
        /// <summary>
        /// Names of cameras in the site file; Open looks them up with First, so a name missing from
        /// the site throws InvalidOperationException.
        /// </summary>
        private const string Fisheye = "Lobby TELVONEX M3058 fisheye", Panoramic = "Yard TELVONEX P3807 panoramic", OtherBrand = "Gate Brandon B200";
        // The joystick is found when the first view starts it (once per process), so it is attached first.
        private static readonly StubJoystickDevice Joystick = StubJoystickDevice.Attach("TELVONEX T8311 Joystick");
        private readonly StubSite site = StubSite.Current;
        private readonly VideoDewarpDefinition definition = new VideoDewarpDefinition();
        /// <summary>
        /// Cleanup actions added by Open and by tests, run in the order they were added, on the UI
        /// thread, by Dispose.
        /// </summary>
        private readonly List<Action> closers = new List<Action>();
        /// <summary>
        /// A folder unique to each test instance, so snapshot files of different tests never meet;
        /// the "N" format gives 32 hex digits without dashes.
        /// </summary>
        private readonly string snapshots = Path.Combine(Path.GetTempPath(), "DewarpTests", Guid.NewGuid().ToString("N"));

        public DewarpTests()
        {
            CameraServer.StartAll(site);
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;
            // The dewarping code sees the built-in live workspace as shown, with the Live
            // workspace id as a View item on the master site.
            ClientControl.Instance.ShownWorkSpace = new Item(new FQID(EnvironmentManager.Instance.MasterSite.ServerId, ClientControl.LiveBuildInWorkSpaceId, Kind.View), "Live");
            ClientControl.Instance.WorkSpaceState = WorkSpaceState.Normal;
            // Init runs on the UI thread, where every control of these tests is created and used.
            Ui.Run(definition.Init);
        }

        public void Dispose()
        {
            // Views are closed before the definition itself, so no view outlives the plug-in's
            // Close.
            Ui.Run(() => closers.ForEach(c => c()));
            Ui.Run(definition.Close);
            // GlobalSnapshotPath is static and the snapshot test changes it, so it is set back
            // here for the next test.
            DewarpSettingsManager.GlobalSnapshotPath = @"C:\Snapshots";
        }

        /// <summary>One view item on a camera as the host builds it, with its toolbar buttons, in a shown form.</summary>
        private class View
        {
            public Form Form;
            public DewarpViewItemManager Manager;
            public DewarpViewItemUserControl Control;
            public Dictionary<string, ViewItemToolbarPluginInstance> Toolbar = new Dictionary<string, ViewItemToolbarPluginInstance>();
            /// <summary>
            /// Read from the control's private _transform field; Open does not return until it is
            /// non-null.
            /// </summary>
            public Transformer.Transform Renderer => (Transformer.Transform)Field(Control, "_transform");
            /// <summary>
            /// Read on the UI thread; tests compare positions as strings to tell whether the view
            /// moved.
            /// </summary>
            public string Position => Ui.Get(() => Renderer.GetPosition());
            /// <summary>
            /// Looks the menu item up by its private field name and clicks it on the UI thread.
            /// </summary>
            public void Click(string menuItem) => Ui.Run(() => ((ToolStripMenuItem)Field(Control, menuItem)).PerformClick());
            /// <summary>
            /// Sends the key straight to the private pictureBox's OnKeyDown, so the key works
            /// without keyboard focus.
            /// </summary>
            public void Key(Keys key) => Ui.Run(() => Raise(Field(Control, "pictureBox"), "OnKeyDown", new KeyEventArgs(key)));
        }

        /// <summary>
        /// When first is given, that toolbar button is made and initialised before the live view
        /// starts, and Open waits until it has looked its camera up.
        /// </summary>
        private View Open(string cameraName, ViewItemToolbarPlugin first = null)
        {
            var view = new View();
            Item camera = null, window = null, viewItem = null;
            ViewAndLayoutItem layout = null;
            Ui.Run(() =>
            {
                camera = Configuration.Instance.GetItem(site.Cameras.First(c => c.Name == cameraName).Id, Kind.Camera);
                var serverId = EnvironmentManager.Instance.MasterSite.ServerId;
                window = new Item(new FQID(serverId, Guid.NewGuid(), Kind.Window), "Main window");
                // The view's FQID takes the window's ObjectId as its parent, and its one layout
                // rectangle (0,0,1000,1000) holds the single view item.
                layout = new ViewAndLayoutItem(new FQID(serverId, window.FQID.ObjectId, Guid.NewGuid(), FolderType.No, Kind.View), "View", new[] { new Rectangle(0, 0, 1000, 1000) });
                window.AddChild(layout);
                // The view item carries the camera both as its id and as its FQID serialised to
                // XML, the two forms the dewarping view reads.
                viewItem = layout.AddViewItem(VideoDewarpDefinition.VideoDewarpingViewItemPlugin, new Dictionary<string, string>
                {
                    ["CurrentCameraId"] = camera.FQID.ObjectId.ToString(), [ClientControl.EmbeddedCameraFQIDProperty] = camera.FQID.ToXmlNode().OuterXml,
                });
                // This return only leaves the lambda; the rest of Open still runs.
                if (first == null) return;
                first.Init();
                var button = first.GenerateViewItemToolbarPluginInstance();
                button.Init(viewItem, window);
                view.Toolbar[button.Title] = button;
            });
            // A button made first has looked its camera up before the live video starts, as it has the time to in the client.
            foreach (var button in view.Toolbar.Values) Ui.WaitUntil(() => (bool)Field(button, "sendQueryCommands"));
            Ui.Run(() =>
            {
                // The manager and the control are given the same WindowInformation.
                var info = new WindowInformation { Window = window, ViewAndLayoutItem = layout };
                // Single throws unless the definition offers exactly one view item plug-in.
                view.Manager = (DewarpViewItemManager)definition.ViewItemPlugins.Single().GenerateViewItemManager();
                view.Manager.FQID = viewItem.FQID;
                view.Manager.WindowInformation = info;
                // LoadProperties, then SetProperty, then PropertiesLoaded: the embedded camera is
                // set between loading and the loaded notice.
                view.Manager.LoadProperties();
                view.Manager.SetProperty(ClientControl.EmbeddedCameraFQIDProperty, camera.FQID.ToXmlNode().OuterXml);
                view.Manager.PropertiesLoaded();
                view.Control = (DewarpViewItemUserControl)view.Manager.GenerateViewItemUserControl();
                view.Control.WindowInformation = info;
                view.Control.Init();
                view.Form = new Form { Width = 800, Height = 600 };
                view.Control.Dock = DockStyle.Fill;
                view.Form.Controls.Add(view.Control);
                // The form is shown before Selected is set and before the toolbar buttons are
                // made.
                view.Form.Show();
                view.Control.Selected = true;
                foreach (var plugin in definition.ViewItemToolbarPlugins)
                {
                    plugin.Init();
                    var instance = plugin.GenerateViewItemToolbarPluginInstance();
                    instance.Init(viewItem, window);
                    // Keyed by Title; a button with the same title as the one made first replaces
                    // it in the dictionary.
                    view.Toolbar[instance.Title] = instance;
                }
                // Buttons are closed before the control, and the form is disposed last.
                closers.Add(() => { view.Toolbar.Values.ToList().ForEach(t => t.Close()); view.Control.Close(); view.Form.Dispose(); });
            });
            // Frames shown: the title carries the measured frame rate.
            Ui.WaitUntil(() => ((Label)Field(view.Control, "labelName")).Text.Contains("FPS") && Field(view.Control, "_transform") != null);
            return view;
        }

        [Fact]
        public void Init_hands_the_host_its_view_item_toolbar_buttons_and_options_page()
        {
            Assert.Equal("Dewarping view", definition.ViewItemPlugins.Single().Name);
            Assert.Equal(new[] { "Create snapshot", "Copy to Clipboard", "Select Camera", "Configure Optimizer dewarping view" },
                definition.ViewItemToolbarPlugins.Select(p => p.GenerateViewItemToolbarPluginInstance()).Select(i => { i.Init(new Item(), new Item()); return i.Title; }));
            Assert.Equal("Dewarping options", definition.OptionsDialogPlugins.Single().Name);
            // After Close both plug-in lists are empty; Dispose still calls Close again
            // afterwards.
            Ui.Run(definition.Close);
            Assert.Empty(definition.ViewItemPlugins);
            Assert.Empty(definition.ViewItemToolbarPlugins);
        }

        [Fact]
        public void Live_start_lets_the_on_screen_controls_of_the_view_item_query_the_camera()
        {
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;
            var osc = new GarlaLio.OSCToolbarPluginDefinition();
            osc.Init();
            // Added before Open adds its own closer, so the OSC definition closes before this view
            // does.
            closers.Add(osc.Close);
            // The OSC toolbar plug-in is made the first button, so it has looked up its camera
            // before live video starts.
            var view = Open(Fisheye, osc.ViewItemToolbarPlugins.OfType<GarlaLio.Client.OSCToolbarPlugin>().Single());
            var button = view.Toolbar.Values.OfType<GarlaLio.Client.OSCToolbarPluginInstance>().Single();

            // No image viewer reports live video here: only the dewarping view's message starts the query.
            Ui.WaitUntil(() => button.Visible);
        }

        [Fact]
        public void Fisheye_view_renders_frames_and_mouse_drag_and_keys_move_it()
        {
            var view = Open(Fisheye);
            // GetCurrentImage is private and is called with false as its one argument.
            Assert.NotNull(Ui.Get(() => (Bitmap)Invoke(view.Control, "GetCurrentImage", false)));
            var start = view.Position;
            var box = Field(view.Control, "pictureBox");
            Ui.Run(() =>
            {
                // A left-button drag from (200,200) to (300,250): 100 pixels right and 50 down.
                Raise(box, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 200, 200, 0));
                Raise(box, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 300, 250, 0));
                Raise(box, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 300, 250, 0));
            });
            var dragged = view.Position;
            Assert.NotEqual(start, dragged);
            // Checked against the position after the drag, so the key must move the view further.
            view.Key(Keys.Left);
            Assert.NotEqual(dragged, view.Position);
        }

        [Fact]
        public void View_types_switch_and_home_position_is_set_gone_to_and_cleared()
        {
            var view = Open(Fisheye);
            // Activating this button shows the control's context menu, whose view-type items are
            // clicked next and which is closed afterwards.
            Ui.Run(view.Toolbar["Configure Optimizer dewarping view"].Activate);
            // The Normal overview item also gives the renderer view "Normal"; only its overview
            // flag tells it apart, which the loop checks on every item.
            foreach (var (item, expected) in new[] { ("MenuViewType_Quad", "Quad"), ("MenuViewType_Panorama", "Panorama"), ("MenuViewType_NormalOverview", "Normal"), ("MenuViewType_Normal", "Normal") })
            {
                view.Click(item);
                Assert.Equal(expected, view.Manager.CameraView);
                Assert.Equal(expected, Field(view.Renderer, "view").ToString());
                Assert.Equal(item == "MenuViewType_NormalOverview", (bool)Field(view.Renderer, "overview"));
            }
            Ui.Run(() => ((ContextMenuStrip)Field(view.Control, "_myMenu")).Close());

            // The home position is what the view shows now; moving right then going home must
            // bring that exact position back.
            view.Click("MenuSetHomePosition");
            var home = view.Position;
            view.Key(Keys.Right);
            Assert.NotEqual(home, view.Position);
            view.Click("MenuGotoHomePosition");
            Assert.Equal(home, view.Position);
            view.Click("MenuClearHomePosition");
            // Clearing also turns off the go-to-home menu item.
            Assert.False((bool)Field(view.Control, "isHomePositionSet"));
            Assert.False(Ui.Get(() => ((ToolStripMenuItem)Field(view.Control, "MenuGotoHomePosition")).Enabled));
        }

        [Fact]
        public void Select_camera_with_a_mount_type_then_snapshot_and_copy_the_image()
        {
            var view = Open(Fisheye);
            var other = Configuration.Instance.GetItem(site.Cameras.First(c => c.Name == OtherBrand).Id, Kind.Camera);
            // Post does not wait, since Activate opens a modal picker that only ends when the test
            // sets its result.
            Ui.Post(view.Toolbar["Select Camera"].Activate);
            var picker = Ui.WaitFor<ItemPickerForm>();
            Ui.Run(() => { picker.SelectedItem = other; picker.DialogResult = DialogResult.OK; });
            var mount = Ui.WaitFor<SelectMountTypeForm>();
            // Choosing the wall mount and pressing OK must reach the manager, the renderer's mount
            // field and the title label.
            Ui.Run(() => { mount.SetValue(PelreTro.Properties.Resources.MountType_Wall); ((Button)Field(mount, "OKButton")).PerformClick(); });
            Ui.WaitUntil(() => view.Manager.SelectedCamera.FQID.ObjectId == other.FQID.ObjectId && view.Manager.CameraMount == PelreTro.Properties.Resources.MountType_Wall
                && Field(view.Renderer, "mount").ToString() == "Wall" && ((Label)Field(view.Control, "labelName")).Text.StartsWith(OtherBrand));

            Ui.WaitUntil(() => Invoke(view.Control, "GetCurrentImage", false) != null);
            // Snapshots of this test go to its own folder; exactly one PNG named after the camera
            // followed by a space must appear.
            DewarpSettingsManager.GlobalSnapshotPath = snapshots;
            Ui.Run(view.Toolbar["Create snapshot"].Activate);
            var file = Directory.GetFiles(snapshots, OtherBrand + " *.png").Single();
            using (var png = Image.FromFile(file)) Assert.True(png.Width > 1 && png.Height > 1);

            Ui.Run(view.Toolbar["Copy to Clipboard"].Activate);
            // The clipboard is read on the UI thread, where the image was put.
            Assert.True(Ui.Get(() => Clipboard.ContainsImage()));
        }

        [Fact]
        public void Options_page_saves_and_shows_again_what_was_saved()
        {
            var plugin = definition.OptionsDialogPlugins.Single();
            try
            {
                Ui.Run(() =>
                {
                    var page = (DewarpOptionsDialogUserControl)plugin.GenerateUserControl();
                    page.Init();
                    (page.JoystickSensitivity, page.ShowFPS, page.SnapshotPath) = (80, false, snapshots);
                    Assert.True(plugin.SaveChanges());
                    plugin.Close();
                    // The static path is changed, so a new page that still shows the saved folder
                    // cannot have read it from this static field.
                    DewarpSettingsManager.GlobalSnapshotPath = "elsewhere";
                    var again = (DewarpOptionsDialogUserControl)plugin.GenerateUserControl();
                    Assert.Equal((80, false, snapshots), (again.JoystickSensitivity, again.ShowFPS, again.SnapshotPath));
                    // A user with no settings of their own still follows the server-wide operator control switch.
                    again.AllowOperatorControl = false;
                    Assert.True(plugin.SaveChanges());
                    // Deleting the user's own settings file makes Load fall back to the
                    // server-wide settings just saved.
                    File.Delete(Path.Combine(Configuration.StoreFolder, "user-" + Environment.UserName + "-" + VideoDewarpDefinition.PrivateProperties + ".xml"));
                    DewarpSettingsManager.GlobalAllowOperatorControl = true;
                    // Load must bring back the server-wide false even though the static value was
                    // set to true just before.
                    DewarpSettingsManager.Load();
                    Assert.False(DewarpSettingsManager.GlobalAllowOperatorControl);
                });
            }
            finally
            {
                (DewarpSettingsManager.GlobalJoystickSensitivity, DewarpSettingsManager.GlobalShowFPS, DewarpSettingsManager.GlobalSnapshotPath, DewarpSettingsManager.GlobalAllowOperatorControl) = (50, true, @"C:\Snapshots", true);
                DewarpSettingsManager.Save();
                Ui.Run(plugin.Close);
            }
        }

        [Fact]
        public void Panoramic_camera_gets_its_tables_and_horizon_calibration_is_kept_per_camera()
        {
            var view = Open(Panoramic);
            // The custom transform is loaded after the view opens, so the test waits for it to
            // become non-empty.
            Ui.WaitUntil(() => view.Manager.CustomTransform != "");
            var tables = (List<TransformTableEntry>)CameraServer.GetState(site.Cameras.First(c => c.Name == Panoramic).HardwareId).Items[DewarpHandlers.TablesKey];
            // The renderer must hold the last table that the camera serves.
            Assert.Equal(tables.Last().Data, (byte[])Field(view.Renderer, "transformTable"));
            Assert.True((bool)Field(view.Renderer, "customTransform"));

            Ui.Run(() => Invoke(view.Control, "OpenHorizonCalibration"));
            var calibration = Ui.WaitFor<PelreTro.Client.Forms.HorizonCalibration>();
            Ui.Run(() =>
            {
                // Roll is raised twice and pitch once, each step ended by the calibrate mouse-up,
                // so roll and pitch should end non-zero and different.
                Invoke(calibration, "buttonRollIncrease_MouseDown", null, null);
                Invoke(calibration, "buttonCalibrate_MouseUp", null, null);
                Invoke(calibration, "buttonRollIncrease_MouseDown", null, null);
                Invoke(calibration, "buttonCalibrate_MouseUp", null, null);
                Invoke(calibration, "buttonPitchIncrease_MouseDown", null, null);
                Invoke(calibration, "buttonCalibrate_MouseUp", null, null);
            });
            // Declared as ValueType for GetPitchRoll's ref parameters; they hold boxed doubles,
            // cast back for the comparisons.
            ValueType pitch = 0.0, roll = 0.0;
            Ui.Run(() => view.Renderer.GetPitchRoll(ref pitch, ref roll));
            Assert.True((double)roll != 0 && (double)pitch != 0 && (double)roll != (double)pitch, $"roll {roll}, pitch {pitch}");
            // Saving stores the calibration for this camera, which the next view of it must start
            // with.
            Ui.Run(() => Invoke(calibration, "buttonSave_Click", null, EventArgs.Empty));

            // A new view of the same camera starts with the saved roll and pitch, not swapped.
            var again = Open(Panoramic);
            ValueType pitch2 = 0.0, roll2 = 0.0;
            // The saved calibration reaches a new view after it opens, so the test polls until
            // roll is non-zero.
            Ui.WaitUntil(() => { again.Renderer.GetPitchRoll(ref pitch2, ref roll2); return (double)roll2 != 0; });
            Assert.Equal(((double)roll, (double)pitch), ((double)roll2, (double)pitch2));
        }

        [Fact]
        public void Joystick_moves_the_view()
        {
            var view = Open(Fisheye);
            var start = view.Position;
            // X at its full 65535 with Y and Z at the middle value 32767: full deflection on one
            // axis only.
            Joystick.State = new JoystickState { X = 65535, Y = 32767, Z = 32767 };
            try
            {
                // Waits up to 5000 (as passed to WaitUntil) for the joystick to move the view.
                Ui.WaitUntil(() => view.Renderer.GetPosition() != start, 5000);
            }
            finally
            {
                // The joystick object is static and shared, so it is centred again even on failure
                // and later views stay still.
                Joystick.State = new JoystickState { X = 32767, Y = 32767, Z = 32767 };
            }
        }

        [Fact]
        public void Export_manager_takes_part_in_an_export()
        {
            var export = definition.GenerateExportManager(new ExportParameters { DestinationPath = snapshots });
            Assert.IsType<DewarpExportManager>(export);
            export.ExportStarting();
            export.ExportComplete();
            // Progress reads 100 once ExportComplete has been called.
            Assert.Equal(100, export.Progress);
        }

        [Fact]
        public void Other_brand_camera_is_dewarped_without_transform_tables_or_text_overlay()
        {
            var view = Open(OtherBrand);
            var overlay = (TextOverlay)Field(view.Control, "textOverlay");
            var camera = CameraServer.GetState(site.Cameras.First(c => c.Name == OtherBrand).HardwareId);
            // Waits for the overlay text request, so the checks below run after the camera was
            // queried.
            Ui.WaitUntil(() => camera.RequestLog.Any(r => r.Contains("Image.I0.Text")));
            Assert.False(overlay.IsTextOverlayEnabled);
            Assert.False((bool)Field(view.Renderer, "customTransform"));
            // No transform-table request may reach a camera of this brand.
            Assert.DoesNotContain(camera.RequestLog, r => r.Contains("transform-table"));
        }

        [Fact]
        public void Transform_table_service_reads_the_camera_and_reports_its_errors()
        {
            var hardware = site.Hardware.First(h => h.Model.Contains("P3807"));
            var service = new TransformTableService(new Version(1, 0), hardware.HostName, hardware.Port, hardware.UserName, hardware.Password);
            // The panoramic camera offers the table service and accepts API version 1.0.
            Assert.True(service.IsSupported());
            Assert.True(service.IsSupportedVersion(new Version(1, 0)));
            var first = service.ListTables().First();
            Assert.Equal(((List<TransformTableEntry>)CameraServer.GetState(hardware.Id).Items[DewarpHandlers.TablesKey])[0].Data, service.GetTable(first));
            // A table id the camera does not have throws a plain Exception whose message names the
            // getTable call.
            var error = Assert.Throws<Exception>(() => service.GetTable(new TableDescription("missing", "")));
            Assert.Contains("getTable", error.Message);
            // Asking for API version 2.0 makes ListTables throw.
            Assert.Throws<Exception>(() => new TransformTableService(new Version(2, 0), hardware.HostName, hardware.Port, hardware.UserName, hardware.Password).ListTables());
            var fisheye = site.Hardware.First(h => h.Model.Contains("M3058"));
            Assert.False(new TransformTableService(new Version(1, 0), fisheye.HostName, fisheye.Port, fisheye.UserName, fisheye.Password).IsSupported());

            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            // One table with id t1; its data field decodes to the bytes asserted just below.
            File.WriteAllText(file, "{\"apiVersion\":\"1.0\",\"data\":{\"id\":\"t1\",\"table\":\"AQID\"}}");
            var fromFile = new FileTransformTableService(file);
            Assert.Equal(new byte[] { 1, 2, 3 }, fromFile.GetTable(fromFile.ListTables().Single()));
            // Ids match case-sensitively: T1 does not find t1.
            Assert.Throws<Exception>(() => fromFile.GetTable(new TableDescription("T1", "")));
            File.WriteAllText(file, "{\"apiVersion\":\"1.0\",\"data\":{\"id\":\"t1\",\"table\":\"not base64!\"}}");
            // Table data that is not valid base64 throws FormatException.
            Assert.Throws<FormatException>(() => new FileTransformTableService(file).GetTable(new TableDescription("t1", "")));
            File.Delete(file);
        }

        private static object Field(object target, string name)
        {
            // Walks up the base types, because GetField with Instance does not return private
            // fields declared in a base class.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null) return field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// Only non-public instance methods of the runtime type are found; an unknown name leaves
        /// GetMethod null and the call throws.
        /// </summary>
        private static object Invoke(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

        /// <summary>Raises a control's input event the way Windows Forms does (its protected On... method).</summary>
        private static void Raise(object control, string method, EventArgs args) =>
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
    }
}
