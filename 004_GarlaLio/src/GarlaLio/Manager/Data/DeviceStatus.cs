/*
 * Connection state of a device, either connected or disconnected.
 */
namespace GarlaLio.Manager.Data
{
    public enum DeviceStatus
    {
        Connected,
        Disconnected
    }
}
