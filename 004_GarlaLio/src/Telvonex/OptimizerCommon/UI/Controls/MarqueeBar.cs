/*
 * Animates a block running across the control. A 30 ms timer moves position forward and
 * invalidates the control, and OnPaint draws the block so that its right edge sits at position,
 * but only while the timer runs. Start resets the block and shows the bar; Stop halts the timer
 * and repaints the bar empty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Controls
{
    /// <summary>
    /// A thin bar with a block that runs across it in ForeColor while work is going on.
    /// </summary>
    public class MarqueeBar : Control
    {
        private readonly Timer timer = new Timer { Interval = 30 };
        private int position;

        public MarqueeBar()
        {
            // Double-buffered user painting keeps the block from flickering at each 30 ms repaint.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            timer.Tick += Timer_Tick;
        }

        [Browsable(false)]
        public bool IsRunning => timer.Enabled;

        public void Start()
        {
            position = 0;
            Visible = true;
            timer.Start();
        }

        /// <summary>
        /// Stops the block; visible keeps the bar shown (empty) or hides it.
        /// </summary>
        public void Stop(bool visible)
        {
            timer.Stop();
            position = 0;
            Visible = visible;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // After Stop the timer is off, so this repaint leaves the bar empty.
            if (!timer.Enabled)
            {
                return;
            }

            int blockWidth = Math.Max(1, Width / 4);
            using (var brush = new SolidBrush(ForeColor))
            {
                e.Graphics.FillRectangle(brush, position - blockWidth, 0, blockWidth, Height);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
            }

            base.Dispose(disposing);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            int blockWidth = Math.Max(1, Width / 4);
            // Position wraps at Width + blockWidth, so the block enters past the left edge and
            // fully leaves on the right. For example, Width 200 gives blockWidth 50, a step of 3
            // and a wrap at 250.
            position = (position + Math.Max(2, Width / 60)) % (Width + blockWidth);
            Invalidate();
        }
    }
}
