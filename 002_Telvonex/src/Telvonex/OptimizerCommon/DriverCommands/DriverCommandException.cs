/*
 * Exception for a failed driver command that carries the command's ResponseStatus along with the
 * message. It derives from DeviceDriverException and supports binary serialization, storing the
 * status under the "ResponseStatus" key.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Telvonex.OptimizerCommon.Network;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    [Serializable]
    public class DriverCommandException : DeviceDriverException
    {
        public ResponseStatus ResponseStatus { get; private set; }

        public DriverCommandException()
        {
        }

        public DriverCommandException(string message, ResponseStatus responseStatus) : base(message)
        {
            ResponseStatus = responseStatus;
        }

        protected DriverCommandException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads back the key that GetObjectData writes, so both sides must use the same name.
            ResponseStatus = (ResponseStatus)info.GetValue("ResponseStatus", typeof(ResponseStatus));
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // The status is added before the base data, and the base call then adds the message
            // and the rest of the standard exception fields.
            info.AddValue("ResponseStatus", ResponseStatus);
            base.GetObjectData(info, context);
        }
    }
}
