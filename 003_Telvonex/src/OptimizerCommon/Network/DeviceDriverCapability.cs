using System;

namespace Telvonex.OptimizerCommon.Network
{
    /// <summary>
    /// Device driver capability.
    /// </summary>
    [Flags]
    internal enum DeviceDriverCapability
    {
        /// <summary>
        /// No capabilities (HTTP/1.0 GET has no capabilities, as it is a text only protocol).
        /// <remarks>Used for POST to device, in this case HTTP/1.0 POST.</remarks>
        /// <see cref="BinaryPost"/> <seealso cref="ContentType"/>
        /// </summary>
        None = 0,
        /// <summary>
        /// HTTP Content-Type. 
        /// </summary>
        ContentType = 1,
        /// <summary>
        /// Contents of HTTP request can be binary data.
        /// <remarks>Used for POST to device, in this case HTTP/1.1 POST.</remarks>
        /// <see cref="None"/> <seealso cref="ContentType"/>
        /// </summary>
        BinaryPost = 2
    }
}
