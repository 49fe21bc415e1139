/*
 * Defines the exception DeviceDriver throws on an HTTP 404 reply; the parameterless constructor,
 * which DeviceDriver calls, supplies the message "Resource not found".
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Network
{
    [Serializable]
    public class NotFoundException : DeviceDriverException
    {
        public NotFoundException() : base("Resource not found")
        {
        }

        public NotFoundException(string message)
            : base(message)
        {
        }

        public NotFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected NotFoundException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
