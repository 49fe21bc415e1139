using System;
using System.ComponentModel;
using System.Linq;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using Telvonex.OptimizerCommon.Util;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Network
{
    /// <summary>
    /// Builds the network address and credentials of the hardware a device sits on, read through
    /// the configuration API of the device's site, for talking to the device directly.
    /// </summary>
    [Localizable(false)]
    internal static class NetworkDeviceFactory
    {
        /// <summary>
        /// Reads the hardware of the device (its "Address", "UserName" and password). An https
        /// address makes the device HTTPS only.
        /// </summary>
        /// <param name="device">The camera (or other device) on the hardware.</param>
        /// <returns>The hardware as a network device.</returns>
        public static NetworkDevice Create(FQID device)
        {
            var serverId = new SiteFinder().GetServerIdFromFqid(device);
            var items = new DeviceConfigurationItems();
            items.PopulateConfigurationItems(device, false, false, serverId);

            var hardware = items.HardwareConfigurationItem;
            if (hardware == null)
            {
                throw new InvalidOperationException("No hardware found for device " + device.ObjectId);
            }

            string address = hardware.Properties?.FirstOrDefault(p => p.Key == "Address")?.Value ?? string.Empty;
            string userName = hardware.Properties?.FirstOrDefault(p => p.Key == "UserName")?.Value ?? string.Empty;

            int httpPort = 80;
            int httpsPort = 443;
            var securityOptions = SecurityOptions.None;
            string host;
            if (address.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                host = DeviceHelper.GetHostFromAddress(address, ref httpsPort);
                securityOptions = SecurityOptions.ForceHttps;
            }
            else
            {
                host = DeviceHelper.GetHostFromAddress(address, ref httpPort);
            }

            var client = new ConfigApiClient
            {
                ServerAddress = serverId.ServerHostname,
                Serverport = serverId.Serverport
            };
            client.Initialize();
            try
            {
                string password = Utility.GetPassword(hardware, client);
                return new NetworkDevice(host, userName, password, httpPort, httpsPort, securityOptions);
            }
            finally
            {
                client.Close();
            }
        }
    }
}
