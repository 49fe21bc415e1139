/*
 * Shows a borderless feedback window where the user picks a star rating and may type an opinion,
 * then sends both as one "Feedback" event through Tracker. The text box starts read-only with a
 * default prompt, and the first click clears it for typing. Theme colours are applied once in the
 * constructor. Dragging the top bar or the body panel moves the window through the shared drag
 * fields set on mouse down and cleared on mouse up. After a send, the form swaps to its thank-you
 * labels and closes itself 2.5 seconds later.
 */
using GarlaLio.UpdateNotification;
using Telvonex.ApplicationTracking;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace GarlaLio.Options
{
    public partial class FeedbackRating : Form
    {
        /// <summary>
        /// Screen cursor position and form location captured on mouse down; each mouse move offsets
        /// the window from these two fixed points.
        /// </summary>
        private Point cursorStartMovePosition;
        private Point windowStartMoveLocation;

        /// <summary>
        /// True only between a mouse down and mouse up on the top bar or body panel, so plain
        /// hovering never moves the window.
        /// </summary>
        private bool isMouseDown;

        [Localizable(false)] private readonly string noTheme = "DoNotThemeMe";

        public FeedbackRating()
        {
            // Must run first, because every line below uses controls that InitializeComponent
            // creates.
            InitializeComponent();
            ClientControl.Instance.RegisterUIControlForAutoTheming(sendFeedbackButton);

            ColorPanels();

            // With a manual start position, the window appears wherever the caller sets Location
            // before showing it.
            StartPosition = FormStartPosition.Manual;
            // The created object is not kept here; the chosen rating is read later through the
            // static StarRating.GetStarRating.
            new StarRating(pictureStar1, pictureStar2, pictureStar3, pictureStar4, pictureStar5);

            feedbackTextBox.Text = Properties.Resources.FeedbackTextDefault;
            feedbackTextBox.MouseClick += FeedbackTextBox_MouseClick;
            // Typing is blocked until the first click clears the prompt, so the prompt cannot be
            // edited into a mixed text.
            feedbackTextBox.ReadOnly = true;

            buttonToggle1.Tag = noTheme; // [HACK] Prevents backcolor tags to be changed
            buttonToggle2.Tag = noTheme; // [HACK] Prevents backcolor tags to be changed
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // Draws the border after the base fill so the fill does not paint over it.
            CustomBackgroundPainter(e, 3, Color.FromArgb(128, 128, 128), 1);
        }

        /// <summary>
        /// The first click on the prompt empties the box and allows typing; later clicks only reset
        /// the text colour for the current theme.
        /// </summary>
        private void FeedbackTextBox_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (IsFeedbackTextDefault())
                {
                    feedbackTextBox.Clear();
                    feedbackTextBox.ReadOnly = false;
                }

                feedbackTextBox.ForeColor = GetTextColor();
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        [Localizable(false)]
        private bool IsFeedbackTextDefault()
        {
            // Carriage returns are removed from the resource before comparing, so a prompt stored
            // with \r\n breaks still matches box text that holds only \n breaks.
            return string.Equals(feedbackTextBox.Text, Properties.Resources.FeedbackTextDefault.Replace("\r", string.Empty));
        }

        /// <summary>
        /// Dark theme gives white text, Light gives black, and any other theme type falls back to
        /// gray.
        /// </summary>
        private Color GetTextColor()
        {
            switch (ClientControl.Instance.Theme.ThemeType)
            {
                case ThemeType.Dark:
                    return Color.White;
                case ThemeType.Light:
                    return Color.Black;
                default:
                    return Color.Gray;
            }
        }

        /// <summary>
        /// Only Dark and Light themes are handled; any other theme type keeps the colours set in
        /// the designer.
        /// </summary>
        private void ColorPanels()
        {
            if (ClientControl.Instance.Theme.ThemeType == ThemeType.Dark)
            {
                BackColor = Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey11;
                feedbackTextBox.BackColor = Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey9;
                panelFillPanel.BackColor = Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey9;
                panelRating.BackColor = Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey10;
                panelBrightBorder.BackColor = Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey2;
                return;
            }

            if (ClientControl.Instance.Theme.ThemeType == ThemeType.Light)
            {
                BackColor = Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey3;
                feedbackTextBox.BackColor = Color.White;
                panelFillPanel.BackColor = Color.White;
                panelBrightBorder.BackColor = Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey9;
                panelRating.BackColor = Telvonex.OptimizerCommon.UI.Util.BrandColors.Grey5;
            }
        }

        /// <summary>
        /// Draws a rectangle inset by offsetBorder on each side; for a 400x300 client area with
        /// offset 1, the rectangle is (1, 1, 398, 298). A default Color argument gives a black pen.
        /// </summary>
        private void CustomBackgroundPainter(PaintEventArgs e, int lineThickness = 2, Color linecolor = new Color(), int offsetBorder = 6)
        {
            var rect = new Rectangle(offsetBorder, offsetBorder, ClientSize.Width - (offsetBorder * 2), ClientSize.Height - (offsetBorder * 2));
            var p = new Pen(new Color())
            {
                Width = lineThickness,
                Color = linecolor != new Color() ? linecolor : Color.Black
            };
            e.Graphics.DrawRectangle(p, rect);
        }

        private void FeedbackRating_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // Cursor.Position is in screen coordinates, so the reference point stays fixed
                // while the window itself moves.
                cursorStartMovePosition = Cursor.Position;
                windowStartMoveLocation = Location;

                isMouseDown = true;
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void FeedbackRating_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (isMouseDown)
                {
                    // Example: window at (100, 100), press at (500, 300), cursor now at (520, 290)
                    // gives a new location of (120, 90).
                    int x = windowStartMoveLocation.X + (Cursor.Position.X - cursorStartMovePosition.X);
                    int y = windowStartMoveLocation.Y + (Cursor.Position.Y - cursorStartMovePosition.Y);

                    Location = new Point(x, y);
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void FeedbackRating_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                isMouseDown = false;
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        [Localizable(false)]
        private void SendFeedback()
        {
            try
            {
                // The opinion and rating are each sent only when meaningful, so an empty send
                // still records a "Feedback" event with no properties or metrics.
                var rating = StarRating.GetStarRating();
                var opinion = feedbackTextBox.Text;
                var properties = new Dictionary<string, string>();
                var metrics = new Dictionary<string, double>();

                // Blank text and the untouched prompt are both left out of the event.
                if (!string.IsNullOrWhiteSpace(opinion) && !IsFeedbackTextDefault())
                {
                    properties.Add("Opinion", opinion);
                }

                // A rating of zero or less is treated as no rating and is not added.
                if (rating > 0)
                {
                    metrics.Add("Rating", rating);
                }

                Tracker.Instance.TrackEvent("Feedback", properties, metrics);

                // Unhooking the handler stops a second click from sending another event while the
                // form waits to close.
                sendFeedbackButton.Click -= SendFeedbackButton_Click;
                labelClosing.Visible = true;
                labelThankYou.Visible = true;
                feedbackTextBox.Visible = false;
                sendFeedbackButton.Visible = false;
                panelRating.Enabled = false;
            }
            catch (Exception exception)
            {
                // On failure the form stays as it was, with no thank-you labels, but the button
                // click still starts the delayed close.
                Tracker.Instance.TrackError("Send Feedback Error", exception);
            }
        }

        private void SendFeedbackButton_Click(object sender, EventArgs e)
        {
            try
            {
                SendFeedback();

                // The close timer starts whether or not the send succeeded, because SendFeedback
                // handles its own errors.
                DelayedCloseAsync(2500).Track(Tracker.Instance, "Closing delay");
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Started on the UI thread, so after the await Close runs back on that thread as WinForms
        /// requires.
        /// </summary>
        private async Task DelayedCloseAsync(int delayMilliseconds)
        {
            await Task.Delay(delayMilliseconds);
            Close();
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Each toggle appends its digit to the send button's Tag as text; a null Tag followed by a
        /// click on buttonToggle1 gives "1".
        /// </summary>
        private void ButtonToggle_Click(object sender, EventArgs e)
        {
            if (sender == buttonToggle1)
            {
                sendFeedbackButton.Tag += "1";
            }
            if (sender == buttonToggle2)
            {
                sendFeedbackButton.Tag += "2";
            }
        }
    }
}
