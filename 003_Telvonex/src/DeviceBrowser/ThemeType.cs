namespace Telvonex.DeviceBrowser
{
    /// <summary>
    /// Theme type.
    /// </summary>
    public enum ThemeType
    {
        /// <summary>
        /// The theme used for the browser UI.
        /// </summary>
        Light,
        Dark
    }
}
