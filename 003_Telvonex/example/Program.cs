// Example program of the device browser library (part 003): creates DeviceBrowserFactory, asks it for the
// camera assistant browser, hands it the site's Telvonex cameras and shows it in a form. The cameras and the
// app store are the stand-ins from stubs/ (stubs/Camera, stubs/AppStore) on 127.0.0.1; the site is
// stubs/site.json next to the program (or the file named by STUB_SITE).
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using Stubs.AppStore;
using Stubs.Camera;
using Telvonex.DeviceBrowser;
using VideoOS.Platform;

namespace DeviceBrowserExample
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            var site = StubSite.Current;
            CameraServer.StartAll(site);
            // The library reads the store address from this variable when its update check starts.
            Environment.SetEnvironmentVariable("TELVONEX_STORE_URL", AppStoreServer.Start(site));

            var factory = new DeviceBrowserFactory();
            factory.Settings.CachePath = Path.Combine(Path.GetTempPath(), "DeviceBrowserExample", "BrowserCache");
            var browser = factory.Create(DeviceBrowserType.CameraAssistant);

            var devices = site.Hardware
                .Where(h => string.Equals(h.Brand, "Telvonex", StringComparison.OrdinalIgnoreCase))
                .Select(h => new Device(h.Name, DeviceType.Camera, h.HostName, h.Model, h.SerialNumber, h.UserName, h.Password,
                    h.Port, 443, SecurityOptions.None, h, isComplete: true))
                .ToList();

            var form = new Form { Text = "Device browser example - " + site.Name, Size = new Size(1100, 650) };
            browser.UserControl.Dock = DockStyle.Fill;
            form.Controls.Add(browser.UserControl);
            form.Load += (sender, e) =>
            {
                browser.AddDevices(devices);
                foreach (var device in devices)
                {
                    browser.UpdateDeviceStatus(device, Answers(device) ? DeviceStatus.Ok : DeviceStatus.Offline);
                }
                browser.SelectedDevice = devices.FirstOrDefault();
            };
            Application.Run(form);
            CameraServer.StopAll();
        }

        /// <summary>True when the device accepts a connection on its HTTP port; a refused or failed connection is false.</summary>
        private static bool Answers(Device device)
        {
            using (var client = new TcpClient())
            {
                try
                {
                    return client.ConnectAsync(device.Host, device.HttpPort).Wait(1000) && client.Connected;
                }
                catch (AggregateException)
                {
                    return false;
                }
            }
        }
    }
}
