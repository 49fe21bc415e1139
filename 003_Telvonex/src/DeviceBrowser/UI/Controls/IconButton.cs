/*
 * A Button that paints only a background fill and its image, centered. The image is brightened by
 * 1.25 while the pointer hovers and darkened by 0.8 while pressed. The mouse overrides record
 * those states and repaint the button; the base painting is not called, so no button text is
 * drawn.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// A button that looks like an icon
    /// </summary>
    class IconButton : Button
    {
        private bool isDown = false;
        private bool isHover = false;

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            isDown = true;
            base.OnMouseDown(mevent);
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            isHover = true;
            base.OnMouseEnter(e);
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            isHover = false;
            base.OnMouseLeave(e);
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            isDown = false;
            base.OnMouseUp(mevent);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var backBrush = new SolidBrush(BackColor);

            var backRec = new Rectangle(0, 0, Bounds.Width, Bounds.Height);
            e.Graphics.FillRectangle(backBrush, backRec);

            if (this.Image != null)
            {
                // The rectangle is shrunk to the image size and centered. For example, a 40×40
                // button with a 24×24 image inflates by -8 on each axis, giving 24×24 at (8,8).
                // Integer division drops half a pixel when the difference is odd.
                backRec.Inflate((Image.Width - Bounds.Width) / 2, (Image.Height - Bounds.Height) / 2);
                e.Graphics.DrawImageUnscaledAndClipped(GetIcon(), backRec);
            }
        }

        /// <summary>
        /// Hover is checked first, so the darker pressed image appears only when the button is held
        /// down after the pointer has left.
        /// </summary>
        private Image GetIcon()
        {
            if (isHover)
            {
                return ImageManipulator.AdjustBrightness(Image, 1.25);
            }
            else if (isDown)
            {
                return ImageManipulator.AdjustBrightness(Image, 0.8);
            }
            else
            {
                return Image;
            }
        }
    }
}
