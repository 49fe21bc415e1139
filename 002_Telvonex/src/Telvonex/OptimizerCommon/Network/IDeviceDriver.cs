/*
 * Contract for an asynchronous device driver that sends GET and POST commands, optionally
 * cancellable, and returns each response as a string. It also exposes response logging switches
 * and a capabilities value. DeviceDriverCapability and SecurityOptions are both [Flags], so their
 * values combine bitwise; for example, ContentType | BinaryPost is 3, and ForceHttps |
 * ValidateCertificate is 6.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Network
{
    [Flags]
    internal enum DeviceDriverCapability
    {
        None = 0,
        ContentType = 1,
        BinaryPost = 2
    }

    /// <summary>
    /// An interface representation of the IDeviceDriverV2 
    /// </summary>
    internal interface IDeviceDriver
    {
        bool LoggingEnabled { get; set; }

        int LoggingMaxResponseLength { get; set; }
        
        DeviceDriverCapability Capabilities { get; }
         
         Task<string> SendGetCommandAsync(string path, string query, CancellationToken ct = default);
        
         Task<string> SendPostCommandAsync(string path, string postData, CancellationToken ct = default);

        Task<string> SendPostCommandAsync(string path, string query, byte[] postData, string contentType = null, CancellationToken ct = default);
    }

    [Flags]
    internal enum SecurityOptions
    {
        None = 0,
        ForceDigest = 1,
        ForceHttps = 2,
        ValidateCertificate = 4,
        ValidateHostname = 8
    }
}
