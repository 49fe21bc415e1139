/*
 * Connects one view item to the camera's autotracking service. InitAsync reads the tracking state
 * and starts the metadata listener. SetImageViewer lays the shapes canvas and the status panel
 * over a viewer and hooks the mouse and joystick. CreateMenus returns the on/off toggle, and
 * Dispose detaches everything. The autotrackingEnabled field is the shared state that every
 * handler checks. Metadata events are queued onto the canvas dispatcher, and all WPF work goes
 * through OnOverlay, so it is skipped when the shape manager could not be created.
 */
namespace GarlaLio.PtzAutotracking
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using GarlaLio.Properties;
    using GarlaLio.PtzAutotracking.Overlay;
    using GarlaLio.PtzAutotracking.Overlay.Controls;

    using Telvonex.ApplicationTracking;
    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon.Vapix.PtzAutotracking;

    using VideoOS.Platform;
    using VideoOS.Platform.Client;

    /// <summary>
    /// PTZ autotracking on one view item: the menu that turns tracking on and off, the zones and
    /// objects from the camera's metadata drawn over the image, a status panel, and picking the
    /// object to follow with a right click or the joystick button.
    /// </summary>
    [Localizable(false)]
    internal class PtzAutotrackingOverlayManager : IDisposable
    {
        /// <summary>
        /// Each overlay gets its own layer. SetOverlay returns an id for each one, which
        /// RemoveOverlays uses later.
        /// </summary>
        private const int ShapesOverlayLayer = 1;
        private const int StatusOverlayLayer = 2;

        private readonly ITracker tracker;
        private readonly Item metadata;
        private readonly Item window;
        private readonly IAutotrackingService autotrackingService;
        /// <summary>
        /// Null when WPF could not be loaded. The joystick target lookup and the mouse hit test
        /// read it directly.
        /// </summary>
        private readonly ShapeManager shapeManager = CreateShapeManager();
        private readonly DockingData statusDocking = new DockingData { Horizontal = DockStyle.Right, Vertical = DockStyle.Top };

        private MetadataListener metadataListener;
        private ImageViewerAddOn imageViewerAddOn;
        private dynamic statusUserControl; // an AutotrackingStatusUserControl (WPF): typed dynamic so this class loads without WPF
        private JoystickController joystickController;
        private ToolStripMenuItem menu;
        /// <summary>
        /// Guid.Empty means that no overlay of that kind is currently set.
        /// </summary>
        private Guid shapesOverlayId = Guid.Empty;
        private Guid statusOverlayId = Guid.Empty;
        private bool autotrackingEnabled;
        /// <summary>
        /// Makes Dispose run its cleanup only once.
        /// </summary>
        private bool disposed;

        public PtzAutotrackingOverlayManager(ITracker tracker, Item metadata, Item window, AutotrackingConfiguration autotrackingConfiguration)
        {
            this.tracker = tracker;
            this.metadata = metadata;
            this.window = window;
            this.autotrackingService = new AutotrackingService(autotrackingConfiguration);
        }

        /// <summary>
        /// Reads the tracking state from the camera and starts listening to its metadata, when
        /// the camera has a metadata device.
        /// </summary>
        public async Task InitAsync(CancellationToken ct)
        {
            // The state is read before the listener is activated, so live metadata is requested
            // only when tracking is on.
            this.autotrackingEnabled = await this.autotrackingService.GetAutotrackingStateAsync(ct);

            if (this.metadata != null)
            {
                this.metadataListener = new MetadataListener(this.metadata);
                this.metadataListener.OnSendMetadataCommand += this.MetadataListener_OnSendMetadataCommand;
                this.metadataListener.OnNoLiveContentReceived += this.MetadataListener_OnNoLiveContentReceived;
                this.metadataListener.ActivateMetadataLiveContent(this.autotrackingEnabled);
            }

            Log.Debug("PTZ autotracking on window " + this.window?.Name + " is " + (this.autotrackingEnabled ? "on" : "off"));
        }

        /// <summary>
        /// Lays the shapes and the status panel over the viewer. A later viewer replaces the
        /// earlier one.
        /// </summary>
        /// <summary>
        /// Makes the shape manager; null where WPF is missing (the overlay is then not drawn, while starting
        /// and stopping tracking still works).
        /// </summary>
        private static ShapeManager CreateShapeManager()
        {
            try
            {
                return NewShapeManager();
            }
            catch (Exception e) when (e is TypeLoadException || e is System.IO.FileNotFoundException)
            {
                Log.Debug("PTZ autotracking: no overlay shapes: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Kept as a separate method so that the JIT resolves the WPF ShapeManager type only when
        /// this method is compiled. A missing assembly then fails at the call inside
        /// CreateShapeManager's try, where it can be caught. Any other exception type still
        /// propagates.
        /// </summary>
        private static ShapeManager NewShapeManager() => new ShapeManager();

        /// <summary>Runs a step on the overlay's WPF elements; skipped when they could not be made.</summary>
        private void OnOverlay(Action step)
        {
            if (this.shapeManager != null)
            {
                step();
            }
        }

        public void SetImageViewer(ImageViewerAddOn viewerAddOn)
        {
            // Passing the same viewer again does nothing. Attaching twice would add second
            // overlays and event handlers.
            if (viewerAddOn == this.imageViewerAddOn)
            {
                return;
            }

            // The old viewer's overlays, mouse handler and joystick are removed before the switch.
            this.RemoveOverlays();
            this.imageViewerAddOn = viewerAddOn;
            this.shapeManager?.SetImageViewer(viewerAddOn);
            if (viewerAddOn == null)
            {
                return;
            }

            // Invoke runs synchronously on the canvas thread, so the overlay ids are set before
            // the joystick setup below. The status panel is docked at the top right with an
            // 8-pixel offset.
            this.OnOverlay(() => this.shapeManager.Canvas.Dispatcher.Invoke(() =>
            {
                this.imageViewerAddOn.MouseClickEvent += this.ImageViewerAddOn_MouseClickEvent;
                // The status control is reused across viewers and created only once.
                this.statusUserControl = this.statusUserControl ?? new AutotrackingStatusUserControl();
                this.statusUserControl.VM.IsAutotrackingEnabled = this.autotrackingEnabled;
                this.shapesOverlayId = this.imageViewerAddOn.SetOverlay(this.shapeManager.Canvas, ShapesOverlayLayer, this.autotrackingEnabled, true, true, 1.0, DockStyle.None, DockStyle.None, 0, 0);
                this.statusOverlayId = this.imageViewerAddOn.SetOverlay(this.statusUserControl, StatusOverlayLayer, true, false, false, 1.0, this.statusDocking.Horizontal, this.statusDocking.Vertical, 8, 8);
            }));

            try
            {
                // The joystick is set up even when no overlay could be drawn.
                this.joystickController = new JoystickController(viewerAddOn);
                this.joystickController.JoystickButtonClicked += this.JoystickController_JoystickButtonClicked;
            }
            catch (Exception e)
            {
                // No joystick (or no open client form): targets are picked with the mouse only.
                Log.Debug("PTZ autotracking: joystick not available: " + e.Message);
                this.joystickController = null;
            }
        }

        /// <summary>
        /// The menu entry that turns autotracking on or off.
        /// </summary>
        public List<ToolStripItem> CreateMenus()
        {
            // The text reflects the state read by InitAsync, if that has finished when the menu is
            // built.
            this.menu = new ToolStripMenuItem(this.autotrackingEnabled ? Resources.TurnOffAutotracking : Resources.TurnOnAutotracking);
            // Starts the toggle without awaiting it, and passes the task to the tracker under this
            // name.
            this.menu.Click += (sender, e) => this.SetAutotrackingStateAsync(!this.autotrackingEnabled).Track(this.tracker, "Toggle PTZ Autotracking");
            return new List<ToolStripItem> { this.menu };
        }

        public void Dispose()
        {
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;
            // The overlays are removed before the listener is detached.
            this.RemoveOverlays();
            if (this.metadataListener != null)
            {
                this.metadataListener.OnSendMetadataCommand -= this.MetadataListener_OnSendMetadataCommand;
                this.metadataListener.OnNoLiveContentReceived -= this.MetadataListener_OnNoLiveContentReceived;
                this.metadataListener.Dispose();
                this.metadataListener = null;
            }
        }

        private async Task SetAutotrackingStateAsync(bool enable)
        {
            // The state is read back from the camera after setting it, so the menu and overlay
            // follow what the camera reports. If the camera refuses an enable request, the menu
            // keeps saying "turn on".
            await this.autotrackingService.SetAutotrackingStateAsync(enable);
            this.autotrackingEnabled = await this.autotrackingService.GetAutotrackingStateAsync(CancellationToken.None);
            this.tracker.TrackEvent("PTZ Autotracking " + (this.autotrackingEnabled ? "On" : "Off"));
            if (this.menu != null)
            {
                this.menu.Text = this.autotrackingEnabled ? Resources.TurnOffAutotracking : Resources.TurnOnAutotracking;
            }

            this.metadataListener?.ActivateMetadataLiveContent(this.autotrackingEnabled);
            this.OnOverlay(() => this.shapeManager.Canvas.Dispatcher.Invoke(() =>
            {
                // Turning tracking off clears the shapes and collapses the canvas. In both
                // directions IsTracking resets to false until the next metadata frame sets it.
                if (!this.autotrackingEnabled)
                {
                    this.shapeManager.Clear();
                }

                this.shapeManager.Canvas.Visibility = this.autotrackingEnabled ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                if (this.statusUserControl != null)
                {
                    this.statusUserControl.VM.IsAutotrackingEnabled = this.autotrackingEnabled;
                    this.statusUserControl.VM.IsTracking = false;
                }
            }));
        }

        private void RemoveOverlays()
        {
            // With no viewer attached, there are no handlers or overlays to remove.
            if (this.imageViewerAddOn == null)
            {
                return;
            }

            // Handlers are unhooked first, so no click or joystick event arrives while the
            // overlays are being removed.
            this.imageViewerAddOn.MouseClickEvent -= this.ImageViewerAddOn_MouseClickEvent;
            if (this.joystickController != null)
            {
                this.joystickController.JoystickButtonClicked -= this.JoystickController_JoystickButtonClicked;
                this.joystickController.Close();
                this.joystickController = null;
            }

            var viewer = this.imageViewerAddOn;
            this.OnOverlay(() => this.shapeManager.Canvas.Dispatcher.Invoke(() =>
            {
                if (this.shapesOverlayId != Guid.Empty)
                {
                    viewer.RemoveOverlay(this.shapesOverlayId);
                }

                if (this.statusOverlayId != Guid.Empty)
                {
                    viewer.RemoveOverlay(this.statusOverlayId);
                }
            }));
            // The ids and the viewer are reset even when no shape manager exists, so the next
            // SetImageViewer starts from a clean state.
            this.shapesOverlayId = Guid.Empty;
            this.statusOverlayId = Guid.Empty;
            this.imageViewerAddOn = null;
        }

        private void MetadataListener_OnSendMetadataCommand(object sender, SendMetadataArgs args)
        {
            // BeginInvoke queues the work and does not block the listener's thread. Each frame
            // replaces all shapes and clears the connection error flag.
            this.OnOverlay(() => this.shapeManager.Canvas.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.shapeManager.Update(args.Metadata);
                if (this.statusUserControl != null)
                {
                    this.statusUserControl.VM.HasConnectionError = false;
                    this.statusUserControl.VM.IsTracking = args.Metadata.Tracking;
                }
            })));
        }

        private void MetadataListener_OnNoLiveContentReceived(object sender, EventArgs e)
        {
            this.OnOverlay(() => this.shapeManager.Canvas.Dispatcher.BeginInvoke((Action)(() =>
            {
                // When no live content arrives, the shapes are cleared and the status panel shows
                // a connection error.
                this.shapeManager.Clear();
                if (this.statusUserControl != null)
                {
                    this.statusUserControl.VM.HasConnectionError = true;
                }
            })));
        }

        /// <summary>
        /// A right click on an object makes it the target.
        /// </summary>
        private void ImageViewerAddOn_MouseClickEvent(object sender, MouseEventArgs e)
        {
            // Only a right click counts, and only while autotracking is on and a viewer is
            // attached.
            if (!this.autotrackingEnabled || e.Button != MouseButtons.Right || this.imageViewerAddOn == null)
            {
                return;
            }

            // The relative position, from 0 to 1, is scaled by the paint size to viewer pixels.
            // For example, (0.5, 0.25) on an 800x600 paint area becomes (400, 150).
            var relative = this.imageViewerAddOn.ConvertUserControlToRelativeImagePosition(e.Location);
            var location = new System.Windows.Point(
                relative.Item1 * this.imageViewerAddOn.PaintSize.Width,
                relative.Item2 * this.imageViewerAddOn.PaintSize.Height);
            // The hit test runs on the canvas thread through a synchronous Invoke, which returns
            // the shape or null.
            this.SelectTarget(this.shapeManager.Canvas.Dispatcher.Invoke(() => this.shapeManager.GetObjectAt(location)));
        }

        /// <summary>
        /// The joystick button makes the object under the center the target.
        /// </summary>
        private void JoystickController_JoystickButtonClicked(object sender, EventArgs e)
        {
            if (!this.autotrackingEnabled || this.joystickController == null)
            {
                return;
            }

            // The controller chooses from the current shapes, read on the canvas thread.
            this.SelectTarget(this.shapeManager.Canvas.Dispatcher.Invoke(() => this.joystickController.GetObjectClose(this.shapeManager.Shapes)));
        }

        private void SelectTarget(DynamicShape target)
        {
            // Ignores no hit, any non-rectangle, and the object already being tracked.
            if (target == null || target.ShapeType != ShapeType.Rectangle || target.Tag == ShapeManager.TrackingTag)
            {
                return;
            }

            this.tracker.TrackEvent("PTZ Autotracking Target Selected");
            // The target is set in the background. A failure is handed to the tracker and not
            // awaited here.
            this.autotrackingService.SetAutotrackingTargetAsync(target.Id).Track(this.tracker, "Set PTZ Autotracking Target");
        }
    }
}
