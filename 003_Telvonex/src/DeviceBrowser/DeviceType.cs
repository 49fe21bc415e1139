namespace Telvonex.DeviceBrowser
{
    /// <summary>
    /// Device type.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Generic covers devices that are not a radar, speaker or camera.
        /// </summary>
        Generic,
        Radar,
        Speaker,
        Camera
    }
}
