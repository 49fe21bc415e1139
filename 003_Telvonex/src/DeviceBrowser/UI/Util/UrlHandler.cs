/*
 * Builds device URLs. GetDeviceUriBuilder sets the host and picks scheme and port from the
 * security options, and the other two methods add the path and query for the settings page or a
 * param.cgi listing.
 */
using System;

namespace Telvonex.DeviceBrowser.UI.Util
{
    class UrlHandler
    {
        public static string GetCameraSettingsUrl(Device device)
        {
            var uriBuilder = GetDeviceUriBuilder(device);
            uriBuilder.Path = "operator/basic.shtml";
            uriBuilder.Query = device.DeviceType == DeviceType.Radar ? "#settings/zones" : "#settings";
            return uriBuilder.ToString();
        }

        public static string GetParamUrl(Device device, string group)
        {
            var uriBuilder = GetDeviceUriBuilder(device);
            uriBuilder.Path = "telvonex-cgi/param.cgi";
            uriBuilder.Query = $"action=list&group={group}";
            return uriBuilder.ToString();
        }

        public static UriBuilder GetDeviceUriBuilder(Device device)
        {
            var uriBuilder = new UriBuilder();

            // Only a value equal to ForceHttps alone selects https and the HTTPS port; any other
            // value, combined flags included, gives http.
            uriBuilder.Scheme = device.SecurityOptions == SecurityOptions.ForceHttps ? "https" : "http";
            uriBuilder.Host = device.Host;
            uriBuilder.Port = device.SecurityOptions == SecurityOptions.ForceHttps ? device.HttpsPort : device.HttpPort;
            return uriBuilder;
        }
    }
}
