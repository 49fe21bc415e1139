/*
 * Base exception for failed device requests: DeviceDriver uses it for connection, receive, trust,
 * 503 and unmapped WebException failures, and the authentication, authorization, not-found and
 * redirection exceptions derive from it.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Network
{
    [Serializable]
    public class DeviceDriverException : Exception
    {
        public DeviceDriverException()
        {
        }

        public DeviceDriverException(string message)
            : base(message)
        {
        }

        public DeviceDriverException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected DeviceDriverException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
