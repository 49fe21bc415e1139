using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.UI.Chromium;
using System.Windows.Forms;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// Event of <see cref="ContextMenuStripNeededEventHandler" /> raised when something requests a <see cref="ContextMenuStrip"/>.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="ContextMenuStripNeededEventArgs"/> instance containing the event data.</param>
    internal delegate void ContextMenuStripNeededEventHandler(object sender, ContextMenuStripNeededEventArgs args);
}
