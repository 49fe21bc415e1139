/*
 * A borderless, topmost floating form that lets the user pick a point on a camera image shown by
 * an image viewer add-on. The constructor subscribes to the add-on's mouse, close and stop-live
 * events and starts one asynchronous query to the device for rotation and sensor resolution. Mouse
 * moves show the hovered position as percentages. A click awaits that query, maps the
 * view-relative position onto sensor proportions, undoes the rotation, stores the result in
 * PickedCoordinate and raises OnNewCoordinatePicked. Closing the form by any path unsubscribes it
 * from the add-on.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.Osc.Api;
using IDeviceDriver = Telvonex.Osc.Api.IDeviceDriver;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace GarlaLio.Client
{
    internal partial class ImageGeometryPicker : OptimizerForm
    {
        #region Private members
        /// <summary>
        /// Receives exceptions caught in the UI handlers; only the parameterized constructor sets
        /// it.
        /// </summary>
        private ITracker tracker;
        /// <summary>
        /// Supplies mouse events, image size and window position; set to null once the form closes.
        /// </summary>
        private ImageViewerAddOn imageViewerAddOn;

        /// <summary>
        /// Drag state: set on MouseDown and cleared on MouseUp, with both start positions in screen
        /// coordinates.
        /// </summary>
        private bool isMouseDown;
        private Point cursorStartMovePosition;
        private Point windowStartMoveLocation;

        /// <summary>
        /// Started once in the constructor and awaited on every click, so the device is queried
        /// once per form; a faulted task rethrows on each await.
        /// </summary>
        private Task<VideoStreamInfo> videoStreamInfoTask;
        #endregion

        #region Ctors
        public ImageGeometryPicker()
        {
            this.InitializeComponent();
            // Initial placement just above and to the left of the cursor; Load moves the form
            // again once the view position is known.
            this.Location = new Point(Cursor.Position.X - this.Width, Cursor.Position.Y - this.Height);

            var theme = ClientControl.Instance.Theme;
            this.ForeColor = theme.TextColor;
            this.BackColor = theme.BackgroundColor;

            this.closeButton.Image = Telvonex.OptimizerCommon.UI.Util.ImageManipulator.Colorize(this.closeButton.Image, theme.TextColor);

            StyleLabel(ref this.titleLabel);
            StyleLabel(ref this.coordinateLabel);

            this.doneButton.BackColor = BrandColors.Blue4;
            this.doneButton.ForeColor = Color.White;
            this.doneButton.FlatAppearance.BorderColor = BrandColors.Grey7;

            this.marqueeBar.BackColor = theme.BackgroundColor;
            this.marqueeBar.ForeColor = BrandColors.Blue4;
        }

        /// <summary>
        /// The message becomes the title text. The device query starts here, before the form is
        /// shown, and runs while the user hovers.
        /// </summary>
        public ImageGeometryPicker(string message, ImageViewerAddOn imageViewerAddOn, ITracker tracker, IDeviceDriver oscDeviceDriver) : this()
        {
            this.titleLabel.Text = message;

            this.imageViewerAddOn = imageViewerAddOn;
            this.tracker = tracker;

            this.imageViewerAddOn.MouseMoveEvent += this.ImageViewerAddOn_MouseMoveEvent;
            this.imageViewerAddOn.CloseEvent += this.ImageViewerAddOn_CloseEvent;
            this.imageViewerAddOn.MouseClickEvent += this.ImageViewerAddOn_MouseClickEvent;
            this.imageViewerAddOn.StopLiveEvent += this.ImageViewerAddOn_StopLiveEvent;

            this.videoStreamInfoTask = GetVideoStreamInfoAsync(oscDeviceDriver);
        }
        #endregion

        #region Public members
        public event EventHandler OnNewCoordinatePicked;

        /// <summary>
        /// Position relative to the unrotated sensor image, each axis normally between 0 and 1. It
        /// is set before OnNewCoordinatePicked is raised, so handlers can read it.
        /// </summary>
        public System.Windows.Point PickedCoordinate { get; private set; }

        public void ShowProgress()
        {
            this.marqueeBar.Start();
        }

        public void HideProgress()
        {
            this.marqueeBar.Stop(false);
        }
        #endregion

        #region Protected members
        /// <summary>
        /// The designer removes the window border, so a one-pixel frame in the theme's separator
        /// color is drawn here instead.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, ClientControl.Instance.Theme.SeparatorLinesColor, ButtonBorderStyle.Solid);

            base.OnPaint(e);
        }
        #endregion

        #region Private members
        private void StyleLabel(ref Label label)
        {
            var theme = ClientControl.Instance.Theme;

            label.ForeColor = theme.TextColor;
            label.BackColor = theme.BackgroundColor;
        }

        /// <summary>
        /// Adds the add-on's own offset to the viewer window's on-screen position, which is read
        /// from its Location.X and Location.Y properties.
        /// </summary>
        [Localizable(false)]
        private Point GetViewLocation()
        {
            Point windowPosition;
            try
            {
                var windowInfo = this.imageViewerAddOn.WindowInformation;
                var properties = windowInfo.Window.Properties;

                windowPosition = new Point(int.Parse(properties["Location.X"]), int.Parse(properties["Location.Y"]));
            }
            catch
            {
                // A missing or unparsable property falls back to the origin, so the result is then
                // only the add-on's offset.
                windowPosition = new Point(0, 0);
            }

            return new Point(
                    windowPosition.X + this.imageViewerAddOn.Location.X,
                    windowPosition.Y + this.imageViewerAddOn.Location.Y);
        }
        /// <summary>
        /// Half-open range: 0 is accepted on each axis but 1 is not, so points on or past the right
        /// or bottom edge are rejected.
        /// </summary>
        private bool IsValidVideoCoordinate(System.Windows.Point coord)
        {
            return 0 <= coord.X && coord.X < 1 && 0 <= coord.Y && coord.Y < 1;
        }

        private System.Windows.Point GetImageCoordinate(MouseEventArgs e)
        {
            var point = e.Location;
            var coord = this.imageViewerAddOn.ConvertUserControlToRelativeImagePosition(point);

            return new System.Windows.Point(coord.Item1, coord.Item2);
        }

        /// <summary>
        /// Reads the channel from the camera configuration, then parses a single parameter listing
        /// from the device for image source, rotation and sensor resolution. Values not found keep
        /// their defaults: rotation 0 and an empty resolution.
        /// </summary>
        [Localizable(false)]
        private async Task<VideoStreamInfo> GetVideoStreamInfoAsync(IDeviceDriver oscDeviceDriver)
        {
            var videoStreamInfo = new VideoStreamInfo();
            var channel = "0";

            var cameraItem = Configuration.Instance.GetItem(this.imageViewerAddOn.CameraFQID);
            if (cameraItem == null)
            {
                throw new NullReferenceException("cameraItem is null");
            }

            // A camera without a Channel property uses channel 0.
            cameraItem?.Properties.TryGetValue("Channel", out channel);
            channel = channel ?? "0";

            var parameters = await oscDeviceDriver.SendGetCommandAsync(
                "telvonex-cgi/param.cgi", 
                "action=list&group=ImageSource,Image,Properties.Image.Resolution");

            var sourceRegex = Regex.Match(parameters, "Image.I" + channel + ".Source=(.*)");
            var imageSource = 0;
            if (sourceRegex.Success)
            {
                Int32.TryParse(sourceRegex.Groups[1].Value, out imageSource);
            }

            // Auto-rotation is read for the image source mapped to the channel; only the exact
            // value "yes" enables it.
            var imageSourceAutoRotationEnabledRegex = Regex.Match(parameters, string.Format("ImageSource.I{0}.AutoRotationEnabled=(.*)", imageSource));
            var isAutoRotationEnabled = false;
            if (imageSourceAutoRotationEnabledRegex.Success)
            {
                isAutoRotationEnabled = imageSourceAutoRotationEnabledRegex.Groups[1].Value == "yes";
            }
            // With auto-rotation on, the image source's automatic rotation is used; otherwise the
            // channel's fixed appearance rotation.
            var rotationRegex = isAutoRotationEnabled ?
                Regex.Match(parameters, string.Format("ImageSource.I{0}.AutoRotation=(.*)", imageSource)) :
                Regex.Match(parameters, "Image.I" + channel + ".Appearance.Rotation=(.*)");
            if (rotationRegex.Success)
            {
                Int32.TryParse(rotationRegex.Groups[1].Value, out var rotation);
                videoStreamInfo.Rotation = rotation;
            }

            // A listing value of 1920x1080, for example, gives a sensor size of width 1920 and
            // height 1080.
            var sensorResolutionRegex = Regex.Match(parameters, "Properties.Image.Resolution=(\\d+)x(\\d+)");
            if (sensorResolutionRegex.Success)
            {
                videoStreamInfo.SensorResolution = new Size(
                    int.Parse(sensorResolutionRegex.Groups[1].Value), int.Parse(sensorResolutionRegex.Groups[2].Value));
            }

            return videoStreamInfo;
        }

        /// <summary>
        /// Turns a click on the view into a sensor-relative, rotation-corrected coordinate. Only
        /// DeviceDriverException is caught here; any other failure surfaces through the returned
        /// task.
        /// </summary>
        private async Task RegisterNewMouseClickAsync(MouseEventArgs e)
        {
            if (this.videoStreamInfoTask != null)
            {
                try
                {
                    // The first click may wait here for the device reply; later clicks reuse the
                    // completed result.
                    var videoStreamInfo = await this.videoStreamInfoTask;
                    var coord = GetImageCoordinate(e);
                    // Clicks whose relative position falls outside 0 to 1 are ignored and raise no
                    // event.
                    if (IsValidVideoCoordinate(coord))
                    {
                        var viewSize = this.imageViewerAddOn.ImageSize;

                        // For 90 and 270 degrees the sensor width and height are swapped to match
                        // the displayed image, so 1920x1080 becomes 1080x1920.
                        var sensorSize = (videoStreamInfo.Rotation == 90 || videoStreamInfo.Rotation == 270)
                            ? new Size(videoStreamInfo.SensorResolution.Height, videoStreamInfo.SensorResolution.Width)
                            : new Size(videoStreamInfo.SensorResolution.Width, videoStreamInfo.SensorResolution.Height);

                        // Temporary fix for porportions of the video e.g., ONVIF Player
                        if (sensorSize.Width != viewSize.Width && sensorSize.Height != viewSize.Height)
                        {
                            // When neither dimension matches, the view is scaled by the
                            // sensor-to-view width ratio: a 960x540 view with a 1920x1080 sensor
                            // gives scale 2 and a 1920x1080 view size.
                            var scale = (double)(sensorSize.Width - viewSize.Width) / (double)viewSize.Width + 1.0;
                            viewSize = new Size((int)(viewSize.Width * scale), (int)(viewSize.Height * scale));
                        }

                        // Relative position converted to pixels of the possibly rescaled view.
                        var x = coord.X * viewSize.Width;
                        var y = coord.Y * viewSize.Height;

                        // Height-to-width ratios. When they differ, the click is shifted by half
                        // the size difference and then normalized to the sensor size; an empty
                        // sensor resolution fails the positive-size check and leaves the
                        // coordinate unchanged.
                        var sensor = (double)sensorSize.Height / sensorSize.Width;
                        var view = (double)viewSize.Height / viewSize.Width;

                        if (sensor != view && sensorSize.Width > 0 && sensorSize.Height > 0)
                        {
                            // Integer division. With a 1920x1080 sensor and a 1920x1440 view,
                            // offsetY is -180, so a click at Y 0.25 (360 pixels) becomes 180 /
                            // 1080, about 0.167.
                            var offsetX = (sensorSize.Width - viewSize.Width) / 2;
                            var offsetY = (sensorSize.Height - viewSize.Height) / 2;

                            var fullX = x + offsetX;
                            var fullY = y + offsetY;

                            var normalizedX = fullX / sensorSize.Width;
                            var normalizedY = fullY / sensorSize.Height;

                            coord.X = normalizedX;
                            coord.Y = normalizedY;
                        }

                        // Maps the point back to sensor orientation; at 90 degrees, (0.2, 0.3)
                        // becomes (0.3, 0.8). Rotation values other than 90, 180 and 270 leave it
                        // unchanged.
                        var tmpXCoord = coord.X;

                        switch (videoStreamInfo.Rotation)
                        {
                            case 90:
                                coord.X = coord.Y;
                                coord.Y = 1 - tmpXCoord;
                                break;

                            case 180:
                                coord.X = 1 - coord.X;
                                coord.Y = 1 - coord.Y;
                                break;

                            case 270:
                                coord.X = 1 - coord.Y;
                                coord.Y = tmpXCoord;
                                break;
                        }

                        this.PickedCoordinate = coord;
                        this.OnNewCoordinatePicked?.Invoke(this, EventArgs.Empty);
                    }
                }
                catch (DeviceDriverException deviceDriverException)
                {
                    Log.Error("Network error when getting rotation state from device.", deviceDriverException);
                }
            }
        }
        #endregion

        #region UI events
        /// <summary>
        /// Docks the form at the top-right corner of the view, 32 pixels below its top edge.
        /// </summary>
        private void ImageGeometryPicker_Load(object sender, EventArgs e)
        {
            try
            {
                var viewLocation = GetViewLocation();

                this.Location = new Point(
                    viewLocation.X + this.imageViewerAddOn.Size.Width - this.Width,
                    viewLocation.Y + 32);
            }
            catch (Exception exception)
            {
                this.tracker.TrackException(exception);
            }
        }

        [Localizable(false)]
        private void ImageViewerAddOn_MouseMoveEvent(object sender, MouseEventArgs e)
        {
            try
            {
                var coordinate = GetImageCoordinate(e);
                if (IsValidVideoCoordinate(coordinate))
                {
                    // Shows truncated percentages, so 0.257 displays as 25.
                    this.coordinateLabel.Text = string.Format("X: {0} Y: {1}", (int)(coordinate.X * 100), (int)(coordinate.Y * 100));
                }
                else
                {
                    this.coordinateLabel.Text = string.Empty;
                }
            }
            catch (Exception exception)
            {
                this.tracker.TrackException(exception);
            }
        }

        /// <summary>
        /// Closing the viewer closes the picker too; stopping live video does the same.
        /// </summary>
        private void ImageViewerAddOn_CloseEvent(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception exception)
            {
                this.tracker.TrackException(exception);
            }
        }

        /// <summary>
        /// The click is not awaited; the task goes to Track, so this handler returns at once.
        /// </summary>
        private void ImageViewerAddOn_MouseClickEvent(object sender, MouseEventArgs e)
        {
            this.RegisterNewMouseClickAsync(e).Track(TrackerFactory.Instance, "Register New Mouse Click");
        }

        /// <summary>
        /// Wired to both the form and its title label, so either one can be used to drag the
        /// window.
        /// </summary>
        private void ImageGeometryPicker_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                this.cursorStartMovePosition = Cursor.Position;
                this.windowStartMoveLocation = this.Location;
                this.isMouseDown = true;
            }
            catch (Exception exception)
            {
                this.tracker.TrackException(exception);
            }
        }

        /// <summary>
        /// Uses the screen cursor position rather than e.Location, whose origin moves with the
        /// window during the drag.
        /// </summary>
        private void ImageGeometryPicker_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (this.isMouseDown == true)
                {
                    var newLocationX = this.windowStartMoveLocation.X + (Cursor.Position.X - this.cursorStartMovePosition.X);
                    var newLocationY = this.windowStartMoveLocation.Y + (Cursor.Position.Y - this.cursorStartMovePosition.Y);
                    this.Location = new Point(newLocationX, newLocationY);
                }
            }
            catch (Exception exception)
            {
                this.tracker.TrackException(exception);
            }
        }

        private void ImageGeometryPicker_MouseUp(object sender, MouseEventArgs e)
        {
            this.isMouseDown = false;
        }

        private void ImageViewerAddOn_StopLiveEvent(object sender, PassRequestEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception exception)
            {
                this.tracker.TrackException(exception);
            }
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception exception)
            {
                this.tracker.TrackException(exception);
            }
        }

        /// <summary>
        /// Runs on every close path, including the close and done buttons, which share
        /// CloseButton_Click. Removing all four handlers stops the add-on from calling into a
        /// closed form.
        /// </summary>
        private void ImageGeometryPicker_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                this.imageViewerAddOn.CloseEvent -= this.ImageViewerAddOn_CloseEvent;
                this.imageViewerAddOn.MouseClickEvent -= this.ImageViewerAddOn_MouseClickEvent;
                this.imageViewerAddOn.MouseMoveEvent -= this.ImageViewerAddOn_MouseMoveEvent;
                this.imageViewerAddOn.StopLiveEvent -= this.ImageViewerAddOn_StopLiveEvent;

                this.imageViewerAddOn = null;
            }
            catch (Exception exception)
            {
                this.tracker.TrackException(exception);
            }
        }
        #endregion
    }
}
