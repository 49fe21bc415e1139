/*
 * Declares the handler signature for events that carry ChildControlArgs and a sender.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.UI;
using System.Windows.Forms;

namespace Telvonex.DeviceBrowser.UI.Controls
{
    internal delegate void ChildControlHandler(object sender, ChildControlArgs e);
}
