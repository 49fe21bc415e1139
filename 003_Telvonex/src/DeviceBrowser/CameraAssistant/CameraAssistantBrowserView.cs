namespace Telvonex.DeviceBrowser.CameraAssistant
{
    /// <summary>
    /// Kind of camera assistant browser to view.
    /// </summary>
    public enum CameraAssistantBrowserView
    {
        /// <summary>
        /// No view chosen: the settings view is shown.
        /// </summary>
        Undefined,
        /// <summary>
        /// Start with settings, and when a supported ACAP is installed, switch to applications.
        /// </summary>
        Auto,
        /// <summary>
        /// Force settings view.
        /// </summary>
        Settings,
        /// <summary>
        /// Force apps view.
        /// </summary>
        Applications
    }
}
