/*
 * Turns a Device into a driver for talking to it. It first waits until the device's details are
 * loaded, then maps its connection fields and security option into a NetworkDevice, which it wraps
 * in a DeviceDriver with the given logging setting.
 */
using System;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Network;
using System.Threading.Tasks;

namespace Telvonex.DeviceBrowser.Util
{
    internal class DeviceCommunicationHelper
    {
        public async static Task<IDeviceDriver> CreateDeviceDriverAsync(
            Device device,
            bool logging = true)
        {
            // Any failure of the details request, including a missing callback, faults the
            // returned task before a driver is built.
            await device.RequestDeviceDetailsAsync();

            return new DeviceDriver(CreateNetworkDevice(device))
            {
                LoggingEnabled = logging
            };
        }

        private static NetworkDevice CreateNetworkDevice(Device device)
        {
            Telvonex.OptimizerCommon.Network.SecurityOptions securityOption;
            // Maps the device browser enum to the network enum by member name; a null
            // SecurityOptions or any other value falls to None.
            switch (device.SecurityOptions)
            {
                case DeviceBrowser.SecurityOptions.ForceDigest:
                    securityOption = Telvonex.OptimizerCommon.Network.SecurityOptions.ForceDigest;
                    break;
                case DeviceBrowser.SecurityOptions.ForceHttps:
                    securityOption = Telvonex.OptimizerCommon.Network.SecurityOptions.ForceHttps;
                    break;
                default:
                    securityOption = Telvonex.OptimizerCommon.Network.SecurityOptions.None;
                    break;
            }

            var netDev = new NetworkDevice(device.Host, device.UserName, device.Password, device.HttpPort, device.HttpsPort, securityOption);

            return netDev;
        }
    }
}
