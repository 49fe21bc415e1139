namespace Telvonex.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// Represents the device status.
    /// </summary>
    internal enum DeviceStatus
    {
        /// <summary>
        /// Device status unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// Device is online.
        /// </summary>
        Online,

        /// <summary>
        /// Device is online and can be onboarded.
        /// </summary>
        CanOnboard,

        /// <summary>
        /// Device is online and already onboarded.
        /// </summary>
        Onboarded,

        /// <summary>
        /// Device is offline
        /// </summary>
        Offline,

        /// <summary>
        /// Device answers on its IP address.
        /// </summary>
        IpDiscovered
    }
}
