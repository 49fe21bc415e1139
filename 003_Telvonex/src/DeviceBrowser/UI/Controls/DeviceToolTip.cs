/*
 * Owner-drawn tooltip that paints its text in bold white on a brand blue fill. The Popup handler
 * sizes the window from the measured text, and the Draw handler then fills the whole bounds and
 * draws the text in a rectangle inset by Margin on every side.
 */
using System.Windows.Forms;
using System.Drawing;
using Telvonex.OptimizerCommon.UI.Util;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    internal class DeviceToolTip : ToolTip
    {
        private const int Margin = 6;
        private Font font = new Font("Segoe UI", 8F, FontStyle.Bold, GraphicsUnit.Point, (byte)0);

        public DeviceToolTip()
        {
            this.OwnerDraw = true;
            this.Popup += DeviceToolTip_Popup;
            this.Draw += DeviceToolTip_Draw;
        }

        private void DeviceToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            Rectangle modifiedBounds = e.Bounds;
            modifiedBounds.Inflate(-Margin, -Margin);

            e.Graphics.FillRectangle(new SolidBrush(BrandColors.Blue4), e.Bounds);

            string text = e.ToolTipText;
      
            e.Graphics.DrawString(text, font, new SolidBrush(Color.White), modifiedBounds);
        }

        private void DeviceToolTip_Popup(object sender, PopupEventArgs e)
        {
            Size dim = TextRenderer.MeasureText(this.GetToolTip(e.AssociatedControl), font);
            // The extra 17 pixels cover the 6-pixel inset on both sides (12) plus slack, so text
            // measuring 100x15 gives a 117x32 tooltip.
            dim.Width += 17;
            dim.Height += 17;
            e.ToolTipSize = dim;
        }
    }
}
