using System;

namespace Telvonex.OptimizerCommon.Network
{
    /// <summary>
    /// Security options.
    /// </summary>
    [Flags]
    internal enum SecurityOptions
    {
        /// <summary>
        /// Nothing.
        /// </summary>
        None = 0,
        /// <summary>
        /// Digest authentication will be used even if the device only requests Basic authentication.
        /// To get Basic authentication the device has to request it.
        /// </summary>
        ForceDigest = 1,
        /// <summary>
        /// Only use HTTPS.
        /// </summary>
        ForceHttps = 2,
        /// <summary>
        /// Validate remote certificate.
        /// </summary>
        ValidateCertificate = 4,
        /// <summary>
        /// Validate hostname.
        /// </summary>
        ValidateHostname = 8
    }
}
