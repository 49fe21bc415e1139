/*
 * Defines the exception DeviceDriver throws for a 401 Unauthorized reply that is not a
 * missing-digest case, meaning the credentials were refused; handlers for DeviceDriverException
 * catch it too.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Network
{
    [Serializable]
    public class AuthorizationException : DeviceDriverException
    {
        public AuthorizationException()
        {
        }

        public AuthorizationException(string message)
            : base(message)
        {
        }

        public AuthorizationException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected AuthorizationException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
