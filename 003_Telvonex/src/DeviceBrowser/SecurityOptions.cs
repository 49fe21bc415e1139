using System;

namespace Telvonex.DeviceBrowser
{
    /// <summary>
    /// Security options.
    /// </summary>
    [Flags]
    public enum SecurityOptions
    {
        /// <summary>
        /// Nothing.
        /// </summary>
        None = 0,
        /// <summary>
        /// Digest authentication will be used.
        /// </summary>
        ForceDigest = 1,
        /// <summary>
        /// Only use HTTPS.
        /// </summary>
        ForceHttps = 2
    }
}
