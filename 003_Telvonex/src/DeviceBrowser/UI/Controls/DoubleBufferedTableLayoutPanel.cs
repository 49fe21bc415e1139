/*
 * Table layout panel that turns on double buffering when constructed, so its cells are drawn
 * off-screen first.
 */
using System.Windows.Forms;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    internal class DoubleBufferedTableLayoutPanel : TableLayoutPanel
    {
        public DoubleBufferedTableLayoutPanel()
        {
            this.DoubleBuffered = true;
        }

    }
}
