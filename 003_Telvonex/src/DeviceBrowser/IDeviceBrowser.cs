using System.Collections.Generic;
using System.Windows.Forms;

namespace Telvonex.DeviceBrowser
{
    /// <summary>
    /// Device status.
    /// </summary>
    public enum DeviceStatus
    {
        /// <summary>
        /// Device is online.
        /// </summary>
        Ok,
        /// <summary>
        /// Device is offline.
        /// </summary>
        Offline
    }

    /// <summary>
    /// Device browser that can list devices in a tree view, list, or grid.
    /// The devices can be of various types, e.g. speakers, cameras, radars.
    /// </summary>
    public interface IDeviceBrowser
    {
        /// <summary>
        /// User control.
        /// </summary>
        UserControl UserControl { get; }
        /// <summary>
        /// Result device.
        /// </summary>
        Device SelectedDevice { get; set; }
        /// <summary>
        /// Settings.
        /// </summary>
        object Settings { get; }

        /// <summary>
        /// Theme.
        /// </summary>
        /// <param name="themeType"></param>
        void SetTheme(ThemeType themeType);
        /// <summary>
        /// Set filter for devices.
        /// </summary>
        /// <param name="deviceFilter"></param>
        void SetFilter(IDeviceFilter deviceFilter);
        /// <summary>
        /// Add devices.
        /// </summary>
        /// <param name="deviceList"></param>
        /// <param name="folderList">List of folders that can be used if device browser requires it, e.g. tree.</param>
        void AddDevices(IEnumerable<Device> deviceList, IEnumerable<Folder> folderList = null);
        /// <summary>
        /// Update device status, e.g. online/offline
        /// </summary>
        /// <param name="device"></param>
        /// <param name="deviceStatus"></param>
        void UpdateDeviceStatus(Device device, DeviceStatus deviceStatus);
    }
}
