namespace Telvonex.DeviceBrowser
{
    /// <summary>
    /// Device filter.
    /// </summary>
    public interface IDeviceFilter
    {
        /// <summary>
        /// Filter name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// True if device is a match and should be used.
        /// </summary>
        /// <param name="device">Device to check.</param>
        bool IsMatch(Device device);
    }
}
