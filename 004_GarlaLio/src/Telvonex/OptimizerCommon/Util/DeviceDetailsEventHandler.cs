using System;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Handler that returns the device (sender) with its details loaded.
    /// </summary>
    internal delegate Device DeviceDetailsEventHandler(object sender, EventArgs e);
}
