/*
 * Shows a borderless, themed popup with six step buttons and an optional auto button, and turns
 * each click into a request path and query for a focus command. A click handler fills RequestPath
 * and RequestQuery, then raises OnFocusRequest, so a subscriber reads both properties in its
 * handler; the form sends nothing itself. Dragging the title label or the form body moves the
 * window through a shared mouse-down, move and up sequence.
 */
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform.Client;
namespace GarlaLio.Forms
{
	public partial class FocusControl : Form
	{
		/// <summary>
		/// True from a mouse-down until the next mouse-up on the form or title label; mouse-move
		/// repositions the window only while it is set.
		/// </summary>
		private bool isMouseDown;
		/// <summary>
		/// These two points are captured at mouse-down; each move adds the cursor's offset from the
		/// first point to the second.
		/// </summary>
		private Point cursorStartMovePosition;
		private Point windowStartMoveLocation;
		public string RequestPath { get; private set; }
		public string RequestQuery { get; private set; }
		/// <summary>
		/// Raised after both properties are set; they keep their values until the next click.
		/// </summary>
		public event EventHandler OnFocusRequest;
		public FocusControl(bool supportAutoFocus)
		{
			InitializeComponent();
			autoFocusButton.Visible = supportAutoFocus;
			// Places the popup's bottom-right corner at the cursor's x and 40 pixels above it:
			// cursor (800, 600) with a 300 by 100 form gives (500, 460).
			Location = new Point(Cursor.Position.X - Width, Cursor.Position.Y - Height - 40);
			Theme theme = VideoOS.Platform.ClientControl.Instance.Theme;
			this.ForeColor = theme.TextColor;
			this.BackColor = theme.BackgroundColor;
			closeButton.Image = closeButton.Image.Colorize(theme.TextColor);
			StyleLabel(ref titleLabel);
			StyleLabel(ref nearLabel);
			StyleLabel(ref farLabel);
			StyleButton(ref near1Button);
			StyleButton(ref near2Button);
			StyleButton(ref near3Button);
			StyleButton(ref far1Button);
			StyleButton(ref far2Button);
			StyleButton(ref far3Button);
			StyleButton(ref autoFocusButton);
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
		private void StyleButton(ref Button near3Button)
		{
			Theme theme = VideoOS.Platform.ClientControl.Instance.Theme;
			near3Button.ForeColor = theme.TextColor;
			near3Button.BackColor = theme.GradientStartColor;
			near3Button.FlatAppearance.BorderColor = theme.SeparatorLinesColor;
		}
		private void FocusControl_MouseDown(object sender, MouseEventArgs e)
		{
			cursorStartMovePosition = Cursor.Position;
			windowStartMoveLocation = Location;
			isMouseDown = true;
		}
		private void FocusControl_MouseMove(object sender, MouseEventArgs e)
		{
			if (isMouseDown)
			{
				// Uses screen coordinates rather than e.Location, because the form and the title
				// label share this handler and their event locations are relative to different
				// controls.
				int x = windowStartMoveLocation.X + (Cursor.Position.X - cursorStartMovePosition.X);
				int y = windowStartMoveLocation.Y + (Cursor.Position.Y - cursorStartMovePosition.Y);
				Location = new Point(x, y);
			}
		}
		private void FocusControl_MouseUp(object sender, MouseEventArgs e)
		{
			isMouseDown = false;
		}
		[System.ComponentModel.Localizable(false)]
		private void AutoFocusButton_Click(object sender, EventArgs e)
		{
			RequestPath = "telvonex-cgi/com/ptz.cgi";
			RequestQuery = "autofocus=on";
			OnFocusRequest?.Invoke(this, EventArgs.Empty);
		}
		[System.ComponentModel.Localizable(false)]
		private void ManualFocusButton_Click(object sender, EventArgs e)
		{
			// Stays 0 if the sender is none of the six step buttons. Near steps are negative and
			// far steps positive, growing 100, 1000, 2000 from button 1 to 3, so far2 yields the
			// query rfocus=1000.
			int num = 0;
			if (sender == near1Button)
			{
				num = -100;
			}
			else if (sender == near2Button)
			{
				num = -1000;
			}
			else if (sender == near3Button)
			{
				num = -2000;
			}
			else if (sender == far1Button)
			{
				num = 100;
			}
			else if (sender == far2Button)
			{
				num = 1000;
			}
			else if (sender == far3Button)
			{
				num = 2000;
			}
			RequestPath = "telvonex-cgi/com/ptz.cgi";
			RequestQuery = $"rfocus={num}";
			if (OnFocusRequest != null)
			{
				OnFocusRequest(this, EventArgs.Empty);
			}
		}
		private void CloseButton_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
