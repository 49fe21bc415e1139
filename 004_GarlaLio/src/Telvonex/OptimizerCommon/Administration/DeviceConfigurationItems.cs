using System;
using System.ComponentModel;
using System.Linq;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using Telvonex.OptimizerCommon.Util;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// The configuration items of one device and of the hardware it sits on, read through the
    /// configuration API of the device's site.
    /// </summary>
    [Localizable(false)]
    internal class DeviceConfigurationItems
    {
        public ConfigurationItem DeviceConfigurationItem { get; private set; }

        public ConfigurationItem HardwareConfigurationItem { get; private set; }

        /// <summary>
        /// The hardware's driver settings, read only when asked for.
        /// </summary>
        public ConfigurationItem HardwareDriverSettingsItem { get; private set; }

        /// <summary>
        /// The device's driver settings, read only when asked for.
        /// </summary>
        public ConfigurationItem DeviceDriverSettingsItem { get; private set; }

        /// <summary>
        /// True when the hardware is a site of an interconnected system seen through its driver.
        /// </summary>
        public bool IsInterconnected { get; private set; }

        /// <summary>
        /// Reads the device (path "Kind[id]", e.g. "Camera[guid]") and its hardware. serverId is
        /// the site to ask; null finds the device's site.
        /// </summary>
        public void PopulateConfigurationItems(FQID device, bool readHardwareDriverSettings, bool readDeviceDriverSettings, ServerId serverId)
        {
            DeviceConfigurationItem = null;
            HardwareConfigurationItem = null;
            HardwareDriverSettingsItem = null;
            DeviceDriverSettingsItem = null;
            IsInterconnected = false;

            serverId = serverId ?? new SiteFinder().GetServerIdFromFqid(device);
            var client = new ConfigApiClient
            {
                ServerAddress = serverId.ServerHostname,
                Serverport = serverId.Serverport
            };
            client.Initialize();
            try
            {
                string kindName = DeviceHelper.GetDeviceTypeKindName(device.Kind);
                DeviceConfigurationItem = client.GetItem($"{kindName}[{device.ObjectId}]");
                var hardwarePath = new ConfigurationItemPath(DeviceConfigurationItem.ParentPath);
                HardwareConfigurationItem = client.GetItem($"Hardware[{hardwarePath.Id}]");

                string model = HardwareConfigurationItem.Properties?.FirstOrDefault(p => p.Key == "Model")?.Value;
                DeviceHelper.IsTelvonexDevice(model ?? string.Empty, out _, out bool isInterconnected);
                IsInterconnected = isInterconnected;

                if (readHardwareDriverSettings)
                {
                    HardwareDriverSettingsItem = client.GetItem($"HardwareDriverSettings[{hardwarePath.Id}]");
                }

                if (readDeviceDriverSettings)
                {
                    DeviceDriverSettingsItem = client.GetItem($"DeviceDriverSettings[{device.ObjectId}]");
                }
            }
            finally
            {
                client.Close();
            }
        }
    }
}
