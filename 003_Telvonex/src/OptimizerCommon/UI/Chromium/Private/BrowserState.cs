namespace Telvonex.OptimizerCommon.UI.Chromium.Private
{
    /// <summary>
    /// State of <see cref="BrowserControlForm"/>
    /// </summary>
    internal enum BrowserState
    {
        /// <summary>
        /// Initialized, chromium not started.
        /// </summary>
        Initialized,
        /// <summary>
        /// Chromium loading.
        /// </summary>
        Loading,
        /// <summary>
        /// Chromium loaded.
        /// </summary>
        Loaded,
        /// <summary>
        /// Chromium loading was aborted.
        /// </summary>
        Aborted,
        /// <summary>
        /// Chromium didn't load.
        /// </summary>
        Error
    }
}
