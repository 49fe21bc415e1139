/*
 * Derives a device id from the MD5 hash of the UTF-8 bytes of the serial number followed by a
 * fixed string. The hash is written as 32 uppercase hex digits, with BitConverter's dashes
 * removed.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Network;

namespace Telvonex.DeviceBrowser.Util
{
    internal class DataLoggingHelper
    {
        public static string GetDeviceId(Device device)
        {
            using (var hasher = MD5.Create())
            {
                string secret = "<DEVICE_ID_SALT>";
                var bytes = hasher.ComputeHash(Encoding.UTF8.GetBytes(device.SerialNumber + secret));
                return BitConverter.ToString(bytes).Replace("-", string.Empty);
            }
        }
    }
}
