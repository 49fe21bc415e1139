/*
 * Defines the exception DeviceDriver throws when ForceDigest is set and a 401 reply's
 * WWW-Authenticate header offers no Digest scheme; deriving from DeviceDriverException lets one
 * handler catch it with other driver failures.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Network
{
    [Serializable]
    public class AuthenticationException : DeviceDriverException
    {
        public AuthenticationException()
        {
        }

        public AuthenticationException(string message)
            : base(message)
        {
        }

        public AuthenticationException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected AuthenticationException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
