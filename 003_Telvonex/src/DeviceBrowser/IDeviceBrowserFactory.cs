using System;
using System.Windows.Forms;

namespace Telvonex.DeviceBrowser
{
    /// <summary>
    /// Type of device browser to create.
    /// </summary>
    public enum DeviceBrowserType
    {
        /// <summary>
        /// Selects which browser implementation the factory Create method builds.
        /// </summary>
        CameraAssistant,
        Connect
    }

    /// <summary>
    /// Create a device browser.
    /// </summary>
    public interface IDeviceBrowserFactory
    {
        /// <summary>
        /// Factory settings.
        /// </summary>
        DeviceBrowserFactorySettings Settings { get; }

        /// <summary>
        /// Create device browser object.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        IDeviceBrowser Create(DeviceBrowserType type);
    }
}
