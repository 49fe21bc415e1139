using System;

namespace Telvonex.DeviceBrowser
{
    /// <summary>
    /// Handler that returns the device to show details for.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate Device DeviceDetailsEventHandler(object sender, EventArgs e);
}
