/*
 * Shows a borderless, topmost, themed window over a video view that reports the temperature at a
 * clicked point and the cursor's coordinates. The three-argument constructor subscribes to the
 * view add-on's events. Mouse moves update the coordinate label and blank a reading once the
 * cursor leaves its spot. A click stores the point and starts an asynchronous device query, and
 * close or stop-live events close the window. On load the window moves to the view's top-right
 * corner and fetches the temperature unit; closing unsubscribes each handler and drops the add-on
 * reference.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.Platform.Client;
using LoggerInstance = Telvonex.LoggerRegistryConfig.Log;
namespace GarlaLio.Forms
{
	internal partial class TemperatureDisplay : Form
	{
		private readonly IDeviceDriver deviceDriver;
		private ITracker tracker;
		private ImageViewerAddOn imageViewerAddOn;
		/// <summary>
		/// A single character read by GetScaleAsync; it stays empty until that succeeds, so the
		/// label first reads "-- °".
		/// </summary>
		private string unit = string.Empty;
		/// <summary>
		/// Set on every click, valid or not. It is both the spot queried and the anchor for the
		/// nearness test.
		/// </summary>
		private Point lastMeasurementPoint;
		private bool isMouseDown;
		private Point cursorStartMovePosition;
		private Point windowStartMoveLocation;
		public TemperatureDisplay(ITracker tracker)
		{
			this.tracker = tracker;
			InitializeComponent();
			Location = new Point(Cursor.Position.X - Width, Cursor.Position.Y - Height - 40);
			Theme theme = VideoOS.Platform.ClientControl.Instance.Theme;
			this.ForeColor = theme.TextColor;
			this.BackColor = theme.BackgroundColor;
			closeButton.Image = closeButton.Image.Colorize(theme.TextColor);
			StyleLabel(ref this.titleLabel);
			StyleLabel(ref this.tempratureLabel);
			StyleLabel(ref this.coordinateLabel);
			UpdateTemperatureDisplay("--");
		}
		/// <summary>
		/// Chains to the tracker-only constructor for styling, then wires the four add-on events
		/// that FormClosing removes.
		/// </summary>
		public TemperatureDisplay(IDeviceDriver deviceDriver, ITracker tracker, ImageViewerAddOn imageViewerAddOn) : this(tracker)
		{
			this.deviceDriver = deviceDriver;
			this.imageViewerAddOn = imageViewerAddOn;
			imageViewerAddOn.CloseEvent += ImageViewerAddOn_CloseEvent;
			imageViewerAddOn.MouseMoveEvent += ImageViewerAddOn_MouseMoveEvent;
			imageViewerAddOn.MouseClickEvent += ImageViewerAddOn_MouseClickEvent;
			imageViewerAddOn.StopLiveEvent += ImageViewerAddOn_StopLiveEvent;
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			ControlPaint.DrawBorder(e.Graphics, ClientRectangle, VideoOS.Platform.ClientControl.Instance.Theme.SeparatorLinesColor, ButtonBorderStyle.Solid);
			base.OnPaint(e);
		}
		private void StyleLabel(ref Label nearLabel)
		{
			Theme theme = VideoOS.Platform.ClientControl.Instance.Theme;
			nearLabel.ForeColor = theme.TextColor;
			nearLabel.BackColor = theme.BackgroundColor;
		}
		private void UpdateTemperatureDisplay(string temperature)
		{
			// For example, "37" with unit "C" gives "37 °C".
			tempratureLabel.Text = $"{temperature} °{unit}";
		}
		private Point GetCursorCoordinateInVideoSpace()
		{
			Point viewLocation = GetViewLocation();
			// Makes the screen cursor relative to the view; the add-on then maps that point to a
			// fraction of the image.
			Point point = new Point(Cursor.Position.X - viewLocation.X, Cursor.Position.Y - viewLocation.Y);
			Tuple<double, double> tuple = imageViewerAddOn.ConvertUserControlToRelativeImagePosition(point);
			// Video space runs from 0 to 10000 on each telvonex, truncated. A relative position of
			// (0.25, 0.5) becomes (2500, 5000).
			return new Point((int)(10000.0 * tuple.Item1), (int)(10000.0 * tuple.Item2));
		}
		[System.ComponentModel.Localizable(false)]
		private Point GetViewLocation()
		{
			Point point;
			try
			{
				// The window position comes from string properties, so a missing key or a
				// non-numeric value lands in the catch.
				point = new Point(int.Parse(imageViewerAddOn.WindowInformation.Window.Properties["Location.X"]), int.Parse(imageViewerAddOn.WindowInformation.Window.Properties["Location.Y"]));
			}
			catch (Exception exception)
			{
				tracker.TrackError("Set Temperature Window Location Error", exception);
				// Falls back to the origin so the add-on's own offset is still added below.
				point = new Point(0, 0);
			}
			// Adds the add-on's location within that window: a window at (100, 50) with the add-on
			// at (10, 20) gives (110, 70).
			return new Point(point.X + imageViewerAddOn.Location.X, point.Y + imageViewerAddOn.Location.Y);
		}
		private bool IsValidVideoCoordinate(Point coord)
		{
			// Half-open range: 0 to 9999 passes, so exactly 10000 and any negative value are
			// rejected.
			return 0 <= coord.X && coord.X < 10000 && 0 <= coord.Y && coord.Y < 10000;
		}
		[System.ComponentModel.Localizable(false)]
		private async Task GetScaleAsync()
		{
			try
			{
				// Captures the one character after the equals sign as the unit. Exceptions other
				// than DeviceDriverException are not caught here.
				Match match = Regex.Match(await deviceDriver.SendGetCommandAsync("telvonex-cgi/param.cgi", "action=list&group=ImageSource.I0.Sensor.IrAlarm.TemperatureScale"), "ImageSource.I0.Sensor.IrAlarm.TemperatureScale=(.)");
				if (match.Success)
				{
					unit = match.Groups[1].Value;
					// Redraws the placeholder so the newly read unit appears.
					UpdateTemperatureDisplay("--");
				}
			}
			catch (DeviceDriverException e)
			{
				LoggerInstance.Error("Failed to get temperature scale: " + e.Message);
			}
		}
		[System.ComponentModel.Localizable(false)]
		private async Task GetSpotTemperatureAsync()
		{
			try
			{
				// Copied before the await, because a later click can replace lastMeasurementPoint
				// while the request runs.
				Point requestedPoint = lastMeasurementPoint;
				string response = await deviceDriver.SendGetCommandAsync("telvonex-cgi/temperature_alarm/getspottemperature.cgi", $"coordinates={requestedPoint.X},{requestedPoint.Y}");
				Point currentMeasurementPoint = GetCursorCoordinateInVideoSpace();
				// Shows the reply only if no newer click arrived and the cursor is still within
				// 100 units of the spot. Otherwise the reply is dropped, leaving whatever a newer
				// click or mouse-move set.
				if (requestedPoint == lastMeasurementPoint && IsCloseToLastMeasurment(currentMeasurementPoint))
				{
					// Captures digits only; a reply without such a match shows the "--"
					// placeholder.
					Match match = Regex.Match(response, "<SpotTemperature>([0-9]+)</SpotTemperature>");
					if (match.Success)
					{
						UpdateTemperatureDisplay(match.Groups[1].Value);
					}
					else
					{
						UpdateTemperatureDisplay("--");
					}
				}
			}
			catch (DeviceDriverException e)
			{
				LoggerInstance.Error("Failed to get spot temperature: " + e.Message);
			}
		}
		private void TemperatureDisplay_Load(object sender, EventArgs e)
		{
			Point viewLocation = GetViewLocation();
			// Right-aligns the window to the view with a 2-pixel margin: a view at x 100, an
			// add-on 640 wide and a form 200 wide give x 538.
			Location = new Point(viewLocation.X + imageViewerAddOn.Size.Width - Width - 2, viewLocation.Y + 2);
			GetScaleAsync().Track(tracker, "Get Temperature Scale");
		}
		private void ImageViewerAddOn_CloseEvent(object sender, EventArgs e)
		{
			Close();
		}
		[System.ComponentModel.Localizable(false)]
		private void ImageViewerAddOn_MouseMoveEvent(object sender, MouseEventArgs e)
		{
			Point cursorCoordinateInVideoSpace = GetCursorCoordinateInVideoSpace();
			// The placeholder is set before the validity check, so moving off the image also
			// clears a reading.
			if (!IsCloseToLastMeasurment(cursorCoordinateInVideoSpace))
			{
				UpdateTemperatureDisplay("--");
			}
			if (IsValidVideoCoordinate(cursorCoordinateInVideoSpace))
			{
				// Integer division turns 0 to 9999 into 0 to 99: (2567, 9999) shows "X: 25 Y: 99".
				coordinateLabel.Text = $"X: {cursorCoordinateInVideoSpace.X / 100} Y: {cursorCoordinateInVideoSpace.Y / 100}";
			}
			else
			{
				coordinateLabel.Text = string.Empty;
			}
		}
		private void ImageViewerAddOn_MouseClickEvent(object sender, MouseEventArgs e)
		{
			// Stored even when invalid, so later mouse-moves measure nearness from this point.
			lastMeasurementPoint = GetCursorCoordinateInVideoSpace();
			if (IsValidVideoCoordinate(lastMeasurementPoint))
			{
				// Empty text leaves only the unit on screen while the request is pending.
				UpdateTemperatureDisplay(string.Empty);
				GetSpotTemperatureAsync().Track(tracker, "Get Spot Temperature");
			}
		}
		private void TemperatureDisplay_MouseDown(object sender, MouseEventArgs e)
		{
			cursorStartMovePosition = Cursor.Position;
			windowStartMoveLocation = Location;
			isMouseDown = true;
		}
		private void TemperatureDisplay_MouseMove(object sender, MouseEventArgs e)
		{
			if (isMouseDown)
			{
				// Uses screen coordinates because the form and the title label share this handler.
				int x = windowStartMoveLocation.X + (Cursor.Position.X - cursorStartMovePosition.X);
				int y = windowStartMoveLocation.Y + (Cursor.Position.Y - cursorStartMovePosition.Y);
				Location = new Point(x, y);
			}
		}
		private void TemperatureDisplay_MouseUp(object sender, MouseEventArgs e)
		{
			isMouseDown = false;
		}
		private void ImageViewerAddOn_StopLiveEvent(object sender, PassRequestEventArgs e)
		{
			Close();
		}
		private void CloseButton_Click(object sender, EventArgs e)
		{
			Close();
		}
		private void TemperatureDisplay_FormClosing(object sender, FormClosingEventArgs e)
		{
			imageViewerAddOn.CloseEvent -= ImageViewerAddOn_CloseEvent;
			imageViewerAddOn.MouseMoveEvent -= ImageViewerAddOn_MouseMoveEvent;
			imageViewerAddOn.MouseClickEvent -= ImageViewerAddOn_MouseClickEvent;
			imageViewerAddOn.StopLiveEvent -= ImageViewerAddOn_StopLiveEvent;
			imageViewerAddOn = null;
		}
		private bool IsCloseToLastMeasurment(Point coordinate)
		{
			// Near means less than 100 units (1 % of an telvonex) on both axes. Exactly 100 apart
			// counts as moved.
			return Math.Abs(lastMeasurementPoint.X - coordinate.X) < 100 && Math.Abs(lastMeasurementPoint.Y - coordinate.Y) < 100;
		}
	}
}
