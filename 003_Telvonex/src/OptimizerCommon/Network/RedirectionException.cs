/*
 * Defines the exception DeviceDriver throws when a device answers 302 Found, because requests go
 * out with automatic redirects turned off and that response body is not read.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Network
{
    [Serializable]
    public class RedirectionException : DeviceDriverException
    {
        public RedirectionException()
        {
        }

        public RedirectionException(string message)
            : base(message)
        {
        }

        public RedirectionException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected RedirectionException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
