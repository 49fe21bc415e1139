/*
 * Builds device browser controls. The constructor fills Settings with a default cache folder under
 * local application data. Create then initializes the Chromium browser from the current Settings
 * before returning a control for the requested type.
 */
using System;
using Telvonex.OptimizerCommon.UI.Chromium;
using Telvonex.DeviceBrowser.CameraAssistant;

namespace Telvonex.DeviceBrowser
{
    public class DeviceBrowserFactory : IDeviceBrowserFactory
    {
        public DeviceBrowserFactorySettings Settings { get; }

        public DeviceBrowserFactory()
        {
            Settings = new DeviceBrowserFactorySettings();

            // Configure default cache folder.
            Settings.CachePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + @"Telvonex Communications\Components\BrowserCache";
        }

        public IDeviceBrowser Create(DeviceBrowserType type)
        {
            // assure chrome browser is configured
            ChromeBrowser.Init(Settings.CachePath, Settings.CefLibLocation);

            switch (type)
            {
                default:
                    throw new NotImplementedException();
                // Only CameraAssistant is handled; any other type value reaches the default branch
                // and throws NotImplementedException.
                case DeviceBrowserType.CameraAssistant:
                    return new CameraAssistantBrowserControl(Settings.CachePath);                    
            }
        }
    }
}
